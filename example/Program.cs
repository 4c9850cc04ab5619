// The example host: builds the scene, starts the game and takes one command a line from standard
// input, printing what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;

// Start runs frames until the main menu shows or five seconds of real time pass; the screen is
// printed either way.
var scene = Scene.Build();
scene.Start();
Print(scene);

string line;
// ReadLine gives null at the end of input, which ends the loop.
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    if (words[0] == "quit")
        break;
    // Parses word i with the invariant culture, so 2.5 means two and a half in any locale; a
    // missing word gives the fallback, while a malformed one makes float.Parse throw, and nothing
    // here catches it.
    float Number(int i, float otherwise) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : otherwise;
    Console.WriteLine("> " + line.Trim());
    if (words[0] == "drop" && words.Length > 1)
    {
        // "drop 90" alone means 90 degrees at the default radius of 2 world units.
        if (!scene.Drop(Number(1, 0), Number(2, 2)))
            Console.WriteLine("(nothing takes the touch)");
    }
    else if (words[0] == "click" && words.Length > 1 && scene.buttons.ContainsKey(words[1]))
    {
        if (!scene.Click(words[1]))
            Console.WriteLine("(" + words[1] + " takes no click)");
    }
    else if (words[0] == "wait" && words.Length > 1)
        scene.Wait(Number(1, 0));
    else
    {
        Console.WriteLine("commands: drop DEGREES [RADIUS] | click NAME | wait SECONDS | quit; buttons: " + string.Join(" ", scene.buttons.Keys));
        // Skips the print below, since the help line changed nothing.
        continue;
    }
    Print(scene);
}

static void Print(Scene s)
{
    var b = s.board;
    Console.WriteLine("---");
    if (b.splash.activeInHierarchy)
        Console.WriteLine("splash (waiting for the connection check)");
    if (b.mainMenu.activeInHierarchy)
        Console.WriteLine($"menu: {b.scoreTitle.text} {b.scoreText.text} | {b.highScoreTitle.text} {b.highscoreText.text} | {b.connectionTitle.text}");
    if (b.tutorial.activeInHierarchy)
    {
        // The page shown is decided only by whether pageOne is active.
        var page = b.pageOne.activeSelf ? new[] { b.undoTutorial, b.plusTutorial, b.resetTutorial } : new[] { b.removeadsTutorial, b.soundTutorial, b.leaderTutorial };
        Console.WriteLine($"tutorial page {(b.pageOne.activeSelf ? 1 : 2)}: {string.Join(" / ", page.Select(t => t.text))} [{b.dontShowTutorial.text}]");
    }
    var m = s.modal;
    if (m.modalPanelObject.activeInHierarchy)
        Console.WriteLine($"modal: {m.title.text} ({m.iconImage.sprite?.name}): {m.question.text} [{m.yesText.text}] [{m.noText.text}]");
    if (b.mainMenu.activeInHierarchy)
    {
        Console.WriteLine("ring: " + string.Join("  ", Board.currentBalls.Select(ball => $"{ball.controller.tm.text}@{ball.currentAngle:0}")));
        Console.WriteLine("centre: " + (s.CentreBall?.tm.text ?? "-"));
        // Hidden buttons are left out; shown ones that refuse clicks carry a mark.
        Console.WriteLine("buttons: " + string.Join(" ", Scene.GameButtons.Where(n => s.buttons[n].gameObject.activeInHierarchy).Select(n => s.buttons[n].interactable ? n : n + "(no clicks)")));
        Console.WriteLine("sound icon: " + s.audio.audioImage.color);
    }
    if (s.popups.Count > 0)
        Console.WriteLine("popups: " + string.Join(" | ", s.popups));
    // Clearing here means each print lists only the popups that appeared since the one before.
    s.popups.Clear();
}
