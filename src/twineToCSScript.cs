using System.Collections.Generic;
using UnityEngine;
//needed for Regex searches
using System.Text.RegularExpressions;
using System;

//top level class, holds all passages and variables to track.
[Serializable]
public class Story
{
    //variables
    public string playerName = string.Empty;
    public int textSpeed = 1; //text speed
    public AudioTrack[] backgroundSFX = new AudioTrack[3];
    public string ending = string.Empty;
    public List<string> history = new List<string>();
    public Dictionary<string, Passage> passageDict;
    public Dictionary<int, string> passagesVisited;
    public Passage currentPassage;

    public string savedPassage;
    public string version;
    public int passageIndex;
    public DateTime waitStart;
    public DateTime waitEnd;

    public bool waiting;
    public bool gameOver;
    public bool fullVersion;

    //constructor
    public Story(string filename, string version)
    {
        passageDict = new Dictionary<string, Passage>();
        passagesVisited = new Dictionary<int, string>();
        //Load in all the passages
        LoadTwinePassages(filename, passageDict);
        this.version = version;
        // The array holds structs, so its elements already exist and can be written to directly.
        // Their volume would otherwise start at 0.
        backgroundSFX[0].volume = 1.0f;
        backgroundSFX[1].volume = 1.0f;
        backgroundSFX[2].volume = 1.0f;
    }

    public void BeginStory(string startingPassage)
    {
        currentPassage = passageDict[startingPassage];
        // Add throws if this id is already recorded, e.g. when BeginStory is called twice.
        passagesVisited.Add(currentPassage.passageId, currentPassage.passageTitle);
    }

    //Call to pull in the text file and set up dictionary
    public Dictionary<string, Passage> LoadTwinePassages(string filename, Dictionary<string, Passage> passageDict)
    {
        //setup needed variables
        TextAsset twine = (TextAsset)Resources.Load(filename);
        // A missing resource leaves the dictionary empty, so a later BeginStory will throw on the
        // lookup.
        if (twine == null)
        {
            return passageDict;
        }
        var text = twine.text;

        List<string> passageList = new List<string>();
        //pull every tw-passagedata block and put in list
        string regexPattern = @"(?<=<tw-passagedata )(.*?)(?=</tw-passagedata>)";
        // Singleline lets a match run across line breaks. Group 1 holds the tag's attributes and
        // its body together.
        var passageRegex = new Regex(regexPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
        for (Match m = passageRegex.Match(text); m.Success; m = m.NextMatch())
        {
            passageList.Add(m.Groups[1].ToString());
        }
        //parse the passages into dictionary
        passageDict = ParsePassages(passageDict, passageList);

        return passageDict;
    }

    //parse passages into dictionary of passage objects
    public Dictionary<string, Passage> ParsePassages(Dictionary<string, Passage> passageDict, List<string> passagesList)
    {
        //load pid and name first
        foreach (string passage in passagesList)
        {
            //initalize passage variable
            Passage passageToAdd = new Passage();
            // This throws if the pid attribute is missing or not numeric.
            passageToAdd.passageId = int.Parse(RegexFind("(?<=pid=\")(.*?)(?=\")", passage));
            passageToAdd.passageTitle = RegexFind("(?<=name=\")(.*?)(?=\")", passage);

            // The body text runs from the first '>' to the first "[[", or to the end when the passage
            // has no link.
            string[] stringArray = RegexFind(">(.*?)(?:\\[\\[|$)", passage).Split('\n');
            foreach (string text in stringArray)
            {
                passageToAdd.passageText.Add(text);
            }
            //load links
            // [[(.*?)->(.*?)]]   group 1 is text, group 2 is link
            // [[(.*?)]]		 group 1 is link and text
            string linkRegexPattern = @"\[\[(.*?)\]\]";
            var linkRegex = new Regex(linkRegexPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            for (Match m = linkRegex.Match(passage); m.Success; m = m.NextMatch())
            {
                // The raw link text is kept, including any escaped "-&gt;" arrow; JumpToPassage
                // splits it later.
                passageToAdd.passageLinks.Add(m.Groups[1].ToString());
            }
            //if exists, replace
            if (passageDict.ContainsKey(passageToAdd.passageTitle))
            {
                // A repeated title keeps the three audio tracks already set on the earlier
                // passage.
                for (int i = 0; i < 3; i++)
                {
                    passageToAdd.backgroundSFX[i] = passageDict[passageToAdd.passageTitle].backgroundSFX[i];
                }
                this.passageDict[passageToAdd.passageTitle] = passageToAdd;
            }
            //if not, add
            else
            {
                passageDict[passageToAdd.passageTitle] = passageToAdd;
            }

        }

        return passageDict;
    }

    //a simple regex find method
    public string RegexFind(string regexPattern, string element)
    {
        var regex = new Regex(regexPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
        var match = regex.Match(element);
        return match.Groups[1].ToString().TrimEnd();
    }

    //jump to new passage
    public void JumpToPassage(int linkNumber)
    {
        //set linkNumber to currently selected link
        currentPassage.linkSelected = linkNumber;
        //jump to the passage based off the link number
        string nextID;
        // Throws if linkNumber is outside the passage's link list.
        string link = currentPassage.passageLinks[linkNumber];
        //split passage title into what it links to
        if (link.Contains("-&gt;"))
        {
            // The target is the part after the arrow, e.g. "Go left-&gt;Cave" gives "Cave".
            nextID = link.Split(new string[] { "-&gt;" }, StringSplitOptions.None)[1];
        }
        else if (link.Contains("&lt;-"))
        {
            // The target is the part before a backward arrow, e.g. "Cave&lt;-Go left" gives "Cave".
            nextID = link.Split(new string[] { "&lt;-" }, StringSplitOptions.None)[0];
        }
        else if (link.Contains("|"))
        {
            // The target is the part after a pipe, e.g. "Go left|Cave" gives "Cave".
            nextID = link.Split('|')[1];
        }
        else
        {
            nextID = link;
        }
        //set currentPassage to selected passage object
        currentPassage = passageDict[nextID];
        //add the new passage to the pasageVisited dictionary
        passagesVisited[currentPassage.passageId] = currentPassage.passageTitle;
    }
}

//pass to the passage object
[Serializable]
public class Passage
{
    public int passageId;
    public int linkSelected;
    public List<string> passageText = new List<string>();
    public string passageTitle;
    public List<string> passageLinks = new List<string>();
    /// <summary>
    /// Always three slots, which matches the fixed bound in ParsePassages.
    /// </summary>
    public AudioTrack[] backgroundSFX = new AudioTrack[3];
}

[Serializable]
public struct AudioTrack
{
    public string name;
    public float volume;
    public bool looping;
}
