/*
 * A write-only display of a player's rank, name, level and reputation. Level and reputation are
 * number-formatted, and the rank label can be hidden.
 */
using UnityEngine;

public class PanelPlayerInfo : MonoBehaviour
{
    public string rank { 
        set { mLblRank.text = value; }
    }
    /// <summary>
    /// Hides Object.name, so assigning it changes the label text rather than the object's name.
    /// </summary>
    public string name
    {
        set { mLblName.text = value; }
    }
    public int level {
        set {mLblLevel.text = Util.StrNumberFormat(value); }
    }
    public int reputation {
        set {mLblRep.text = Util.StrNumberFormat(value); }
    }

    public bool showRank {
        set { mLblRank.gameObject.SetActive(value); }
    }
    
    [SerializeField] private tk2dTextMesh mLblRank;
    [SerializeField] private tk2dTextMesh mLblName;
    [SerializeField] private tk2dTextMesh mLblLevel;
    [SerializeField] private tk2dTextMesh mLblRep;
}
