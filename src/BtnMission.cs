/*
 * Shows a mission button's number and title on paired normal and "On" labels. Locking disables its
 * tk2dUIItem and swaps in a placeholder title. MissionLblSet caches the UI item and the title, so
 * it must run before locked is set on its own.
 */
using UnityEngine;

public class BtnMission : MonoBehaviour
{
    public bool locked
    {
        set
        {
            string title = mTitle;
            if(value)
            {
                title = "-Locked-";
            }
            mUiItm.enabled      = !value;
            mLblTitle.text      = title;
            mLblTitleOn.text    = title;
        }
    }

    public void MissionLblSet(int idx, string title, bool isLocked)
    {
        if(mUiItm == null)
        {
            mUiItm = GetComponent<tk2dUIItem>();
        }

        string missionIdx = "Mission " + idx;
        mLblMission.text = missionIdx;
        mLblMissionOn.text = missionIdx;

        // Stored so that a later unlock shows the real title again.
        mTitle = title;

        locked = isLocked;
    }

    [SerializeField]
    private tk2dTextMesh mLblMission;
    [SerializeField]
    private tk2dTextMesh mLblMissionOn;

    [SerializeField]
    private tk2dTextMesh mLblTitle;
    [SerializeField]
    private tk2dTextMesh mLblTitleOn;


    private string mTitle;

    private tk2dUIItem mUiItm;
}
