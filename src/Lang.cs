/*
 * Loads UI strings from the XML text asset "Language" in Resources, reading the child of the root
 * element named after the language: Turkish when the system language is Turkish, English
 * otherwise. Each child's name attribute becomes a key and its text the value. If that language
 * node is missing, the table stays empty, and any lookup of a missing key logs an error and
 * returns an empty string.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

public class Lang
{
    private Hashtable Strings;

    public Lang(string language)
    {
        if (language != null && language.Equals("Turkish"))
        {
            setLanguage(language);
        }
        else
        {
            setLanguage(SystemLanguage.English.ToString());
        }
    }

    public void setLanguage(string language)
    {
        var textAsset = (TextAsset)Resources.Load("Language", typeof(TextAsset));
        var xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(textAsset.text);

        Strings = new Hashtable();
        var languageNode = xmlDocument.DocumentElement[language];
        if (languageNode != null)
        {
            IEnumerator enumerator = languageNode.GetEnumerator();
            while (enumerator.MoveNext())
            {
                XmlElement currentNode = (XmlElement)enumerator.Current;
                // A duplicate name attribute throws, because Hashtable.Add rejects an existing
                // key.
                Strings.Add(currentNode.GetAttribute("name"), currentNode.InnerText);
            }
        }
        else
        {
            Debug.Log("The specified language does not exist: " + language);
        }
    }

    public string getString(string name)
    {
        if (!Strings.ContainsKey(name))
        {
            Debug.LogError("The specified string does not exist: " + name);
            return string.Empty;
        }

        return (string)Strings[name];
    }
}
