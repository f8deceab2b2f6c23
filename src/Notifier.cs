/*
 * A singleton created on first access from a Resources prefab and kept across scene loads. Awake
 * builds a fixed ring of fading labels. Each Show takes the next label in the ring, starts it at a
 * fixed base height, and moves every label in the ring one row higher for each step of age, so the
 * newest message sits lowest. A separate system message label is shown or hidden directly. On
 * Awake and after each level load, the anchor is pointed at the current tk2d camera and the
 * panel's z is set from the camera's z.
 */
using UnityEngine;

public class Notifier : MonoBehaviour
{
    public static Notifier Instance 
    {
        get 
        {
            if (mInstance == null)
            {
                var go = (GameObject)Instantiate(Resources.Load("Game/Prefabs/Misc/Notifier"));
                go.name = "Notifier";
                DontDestroyOnLoad(go);
                mInstance = go.GetComponent<Notifier>();
            }
            return mInstance;
        }
    }
    
    [SerializeField] private float mLblH = 0.1f;
    [SerializeField] private int mMaxLbl = 5;
    [SerializeField] private float mFadeDuration = 2;
    [SerializeField] private LblFade mLblPrefab;
    [SerializeField] private tk2dTextMesh mLblSystemMsg;
    [SerializeField] private tk2dCameraAnchor mCamAnchor;
    [SerializeField] private AnimationCurve mCurve;

    private static Notifier mInstance;
    private LblFade[] mLblPool;
    private int mCurLblIdx = 0;

    void Awake()
    {
        // The pool size is fixed here, so changing mMaxLbl later does not resize the ring.
        mLblPool = new LblFade[mMaxLbl];
        float sum = 0;
        for (int i = 0; i < mMaxLbl; ++i)
        {
            LblFade lbl = (LblFade)Instantiate(mLblPrefab);
            lbl.gameObject.SetActive(true);
            sum += mLblH;
            var pos = lbl.transform.localPosition;
            // Places label i at i rows above the prefab's own position. Show sets positions again
            // when messages arrive.
            pos.y += i * mLblH;
            lbl.transform.parent = transform;
            lbl.transform.localPosition = pos;
            lbl.name = "Lbl_" + i;
            mLblPool[i] = lbl;
            lbl.gameObject.SetActive(false);
        }

        mCamAnchor.AnchorOffsetPixels = new Vector2(-10, -5);
        SetupForwardPos();
    }

    void OnLevelWasLoaded(int lvl)
    { 
        SetupForwardPos();
    }

    public void SystemMsgShow(string msg)
    {
        if (string.IsNullOrEmpty(msg)) { mLblSystemMsg.gameObject.SetActive(false); return; }
        mLblSystemMsg.gameObject.SetActive(true);
        mLblSystemMsg.text = msg;
    }

    public void SystemMsgHide() { mLblSystemMsg.gameObject.SetActive(false); }

    public void Show(string msg, Color color)
    {
        var lbl = mLblPool[mCurLblIdx];
        float startY = 0.3212721f;
        lbl.transform.localPosition = new Vector3(0, startY, 0);

        lbl.Show(msg, mCurve, mFadeDuration, color, startY);

        for (int i = 0; i < mMaxLbl; ++i)
        {
            // Mathf.Repeat wraps negative indices. With 5 labels and a current index of 1, i = 2
            // gives idx 4. The newest label (i = 0) targets startY, and each older one targets
            // mLblH higher.
            int idx = (int)Mathf.Repeat(mCurLblIdx - i, mMaxLbl);
            float acc = i * mLblH;
            mLblPool[idx].MoveUp(startY + acc);
        }
        
        // Moves the ring forward, so the next message reuses the oldest label and restarts its
        // animation.
        mCurLblIdx = (int)Mathf.Repeat(mCurLblIdx + 1, mMaxLbl);
    }

    private void SetupForwardPos()
    {
        mCamAnchor.AnchorCamera = tk2dCamera.Instance.camera;
        var pos = transform.position;
        // Only z changes: it is set 0.01 units past the camera's own z, and x and y stay as they
        // were.
        pos.z = tk2dCamera.Instance.transform.position.z + 0.01f;
        transform.position = pos;
    }
}
