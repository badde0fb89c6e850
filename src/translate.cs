/*
 * Replaces bracketed placeholder texts in this object's UI with entries from a translation table
 * loaded from a JSON resource. The table is a static field, so every instance and the static
 * ConvertLanguageString read the same data, and each Start reloads it before processing strings.
 * CreateAllStrings gathers bracketed keys from legacy Text components into the table, mapping each
 * key to itself, and Serialize turns the table back into indented JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using TMPro;
using Newtonsoft.Json;

/// <summary>
/// Translates English to local/foreign/whatever language.
/// Attached to anything that has text in its children (Text and TextMeshProUGUI in Canvas UI).
/// On start it loads the translation table and replaces every text written as [key]
/// with its translation.
/// </summary>



public class translate : MonoBehaviour
{

    /// <summary>
    /// Starts empty so lookups work before any load; LoadJSON replaces it when the resource parses.
    /// </summary>
    private static TanslationData translationdata = new TanslationData();

    void Start()
    {

        // Loading comes first because ProcessAllStrings reads the table.
        LoadJSON();
        ProcessAllStrings();
    }

    void Update()
    {
       

    }
   

    public void CreateAllStrings()
    {
        Text[] texts = this.GetComponentsInChildren<Text>(true);

        foreach (Text t in texts)
        {

            string actualText = t.text.Trim();

            if (actualText.StartsWith("["))
            {

                // Example: "[Play]" becomes the key "Play"; TrimEnd and TrimStart strip every
                // bracket at their end, so "[[Play]]" also gives "Play".
                actualText = actualText.TrimEnd(']').TrimStart('[');

                // Duplicate keys are skipped, so the first entry is kept.
                if (!translationdata.topic.ContainsKey(actualText))
                {
                    translationdata.topic.Add(actualText, actualText);
                }
            }
        }
    
    }

    /// <summary>
    /// Inactive children are searched too; a text whose key is not in the table keeps its
    /// placeholder.
    /// </summary>
    public void ProcessAllStrings()
    {
        Text[] texts = this.GetComponentsInChildren<Text>(true);

        foreach (Text t in texts)
        {

            string actualText = t.text;
            actualText = actualText.Trim();

            if (actualText.StartsWith("["))
            {
                             
                    actualText = actualText.TrimEnd(']').TrimStart('[');

                    string translated;

                    if (translationdata.topic.TryGetValue(actualText, out translated))
                    {
                        t.text = translated;
                     }
            }
        }

        TextMeshProUGUI[] tmps = this.GetComponentsInChildren<TextMeshProUGUI>(true);

        foreach (TextMeshProUGUI t in tmps)
        {

            string actualText = t.text;

            // Unlike the Text loop, TMP text is checked for the bracket before trimming, so
            // leading whitespace stops it from being translated.
            if (actualText.StartsWith("["))
            {
                actualText = actualText.Trim();

                actualText = actualText.TrimEnd(']').TrimStart('[');

               
                string translatedText;

                if (translationdata.topic.TryGetValue(actualText, out translatedText))
                {

                    t.text = translatedText;

                }


            }
        }
           
    }
    


    


    public static string ConvertLanguageString(string lookupString)
    {

        string translated;

        if (translationdata.topic.TryGetValue(lookupString, out translated))
        {

            return translated;

        }
        else
        {
            // A missing key is logged and returns a visible marker string rather than throwing.
            Debug.LogError("Missing Translation " + lookupString);

            return "<LanguageError>";
        }
       

    }



    public static void SaveJSON(string _data)
    {
    }

    void SaveFile()
    {
        string newJson = Serialize(translationdata);
        SaveJSON(newJson);
    }

    
    public static string Serialize(TanslationData value)
    {
        return JsonConvert.SerializeObject(value, Formatting.Indented);
    }

    static TanslationData LoadJSON()
    {

        TextAsset jsondata = Resources.Load("translations.json", typeof(TextAsset)) as TextAsset;



        string rawData = jsondata.ToString();
        // An empty asset leaves the current table in place and returns null.
        if (string.IsNullOrEmpty(rawData))
        {
       
            return null;
        }

        try
        {
            translationdata = JsonConvert.DeserializeObject<TanslationData>(rawData);
            return translationdata;
        }
        catch (Exception e)
        {
            // A parse failure is logged and the previous table is kept.
            Debug.LogError("Exception :" + e.Message);
            return translationdata;
        }

    }

}
