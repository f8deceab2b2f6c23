/*
 * Opens the shared tooltip chosen in the inspector at this button's world position whenever the
 * button is clicked.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dUIItem))]
public class ToolTipBtnNotify : MonoBehaviour
{
    [SerializeField]
    private ToolTipGlobal.TOOLTIP
        mToolTip;

    void Awake()
    {
        GetComponent<tk2dUIItem>().OnClick += OnClick;
    }

    void OnClick()
    {
        ToolTipGlobal.Instance.Show(mToolTip, transform.position);
    }
}
