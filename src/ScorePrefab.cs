using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A short-lived text on the board: points scored or a warning, shown where the object stands.
/// </summary>
public class ScorePrefab : MonoBehaviour
{
    public string score;
    public TextMeshPro text;
    public float lifeTime = 1f;

    void Start()
    {
        text.text = score;
        StartCoroutine(Vanish());
    }

    IEnumerator Vanish()
    {
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }
}
