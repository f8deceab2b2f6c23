/*
 * Holds a scripted dialog as an ordered array of speaker entries and walks it with two cursors:
 * one over the entries and one over the speech lines of the current entry. A caller calls
 * ContentNext to move to the next speaker; while it returns true, the caller loops
 * SpeechNext/SpeechCur over that speaker's lines. ContentSet and SequenceReset clear both cursors
 * so the next walk starts again from the first entry. The entry array is read from and written to
 * indented JSON, and the cursors are never stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[System.Serializable]
public class CfgDialogContents
{
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [UnityEngine.SerializeField]
    private DialogContent[] mContents;
    /// <summary>
    /// Null means no walk has started; ContentNext creates it on first use.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    private IEnumerator<DialogContent> mCurContent;
    /// <summary>
    /// Points at the speeches of the entry ContentNext last moved to, so it is null until
    /// ContentNext first returns true.
    /// </summary>
    private IEnumerator<string> mCurSpeech;

    /// <summary>
    /// Builds a fresh four-entry sample on each read; the second and fourth entries share the same
    /// reply array.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public static CfgDialogContents mockupContent
    {
        get
        {
            string[] askCrystal = new string[] { "Commander, we have discovered an enemy outpost on the island.\nAAAAA\nXXXX\nAVVVVV\nXXX",
                                "They seem to be Reconnaissance troopers." };

            string[] reply = new string[] { "You are no match for me, surrender before it is too late!\nAAAA\n1111\n2222\n33333" };

            string[] urge = new string[] { "Commander, we need to destroy the enemy’s outpost now!",
                                     "Build up your attack force by selecting the “Train” button." };

            List<DialogContent> contents = new List<DialogContent>();
            contents.Add(new DialogContent(NPC.ALLY_WIT, DialogContent.SIDE.LEFT, askCrystal));
            contents.Add(new DialogContent(NPC.ENEMY_FIERY, DialogContent.SIDE.RIGHT, reply));
            contents.Add(new DialogContent(NPC.ALLY_STRONG_ARM, DialogContent.SIDE.LEFT, urge));
            contents.Add(new DialogContent(NPC.ENEMY_HURRICANE, DialogContent.SIDE.RIGHT, reply));
            
            CfgDialogContents cfg = new CfgDialogContents();
            cfg.ContentSet(contents.ToArray());
            return cfg;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public DialogContent[] contents
    {
        get { return mContents; }
    }

    /// <summary>
    /// Replacing the array also drops both cursors, since an old enumerator would keep walking the
    /// previous array.
    /// </summary>
    public void ContentSet(DialogContent[] contents)
    {
        mContents = contents;
        SequenceReset();
    }

    public void SequenceReset()
    {
        mCurContent = null;
        mCurSpeech = null;
    }

    /// <summary>
    /// Needs a prior ContentNext that returned true, or mCurSpeech is null and this throws
    /// NullReferenceException; returns false after the entry's last line.
    /// </summary>
    public bool SpeechNext()
    {
        return mCurSpeech.MoveNext();
    }

    public string SpeechCur()
    {
        return mCurSpeech.Current;
    }

    /// <summary>
    /// Advances to the next entry and, on success, restarts the speech cursor at that entry's first
    /// line; returns false once every entry is used.
    /// </summary>
    public bool ContentNext()
    {
        if (mCurContent == null)
        {
            mCurContent = mContents.AsEnumerable().GetEnumerator();
        }

        bool ret = mCurContent.MoveNext();

        if (ret)
        {
            // The entry's mSpeeches must be non-null here, or GetEnumerator throws.
            mCurSpeech = mCurContent.Current.mSpeeches.AsEnumerable().GetEnumerator();
        }

        return ret;
    }

    /// <summary>
    /// Returns true while no walk is under way, that is, before the first ContentNext or after a
    /// reset.
    /// </summary>
    public bool IsContentInitialized()
    {
        return mCurContent == null;
    }

    public DialogContent ContentCur()
    {
        return mCurContent.Current;
    }

    public string JsonSerialize()
    {
        JsonSerializerSettings json_settings = new JsonSerializerSettings();
        json_settings.MissingMemberHandling = MissingMemberHandling.Error;
        return JsonConvert.SerializeObject(this, Formatting.Indented, json_settings);
    }

    /// <summary>
    /// Exceptions are not caught here; unknown JSON members or a missing mContents make this throw.
    /// </summary>
    public static CfgDialogContents JsonDeserialize(string json)
    {
        JsonSerializerSettings json_settings = new JsonSerializerSettings();
        json_settings.MissingMemberHandling = MissingMemberHandling.Error;

        return JsonConvert.DeserializeObject<CfgDialogContents>(json, json_settings);
    }
}
