/*
 * Describes one dialog entry: which NPC speaks, which side the portrait appears on, and the lines
 * spoken in order. Both enums are written to JSON as names rather than numbers, and all three
 * fields must be present when read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


[System.Serializable]
public class DialogContent
{
    public enum SIDE
    {
        LEFT,
        RIGHT
    }

    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    public NPC mAvatar;

    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public SIDE mAvatarSide;

    /// <summary>
    /// Must be non-null before CfgDialogContents.ContentNext reaches this entry, because it
    /// enumerates these lines.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(Required = Newtonsoft.Json.Required.Always)]
    public string[] mSpeeches;

    public DialogContent(NPC ava, SIDE side, string[] speeches)
    {
        mAvatar = ava;
        mAvatarSide = side;
        mSpeeches = speeches;
    }

    [Newtonsoft.Json.JsonIgnore]
    public static DialogContent defaultContent
    {
        get
        {
            // The speeches are null here, so this entry needs lines before it can be walked.
            return new DialogContent(NPC.ALLY_CRYSTAL, SIDE.LEFT, null);
        }
    }
}
