/*
 * Plays a two-sided dialog made of contents, each an avatar with a run of speech lines, moving one
 * step per press of the next button. Awake wires the window transition, the modal tint and the
 * button, and Start fades the window in. Content must be supplied through ContentSet or
 * ContentSetMockup before the first Next. Each Next runs NextSequence as a coroutine, which chains
 * Tween calls whose per-frame callbacks scale, fade or rotate the avatar or bubble on the side
 * held in mCurSide. After the last content the window transitions out, and isDone turns true once
 * that transition ends.
 */
using UnityEngine;
using System.Collections;

public class DialogSequence : MonoBehaviour
{
      /// <summary>
      /// Left and right pairs; every helper picks one of each pair by mCurSide.
      /// </summary>
      [SerializeField] DialogAvatar mAvatarL, mAvatarR;
      [SerializeField] DialogBubble mBubbleL, mBubbleR;
      [SerializeField] tk2dUIItem mBtnNext;
      [SerializeField] bool mDebug;
      /// <summary>
      /// Indexed by the integer value of CURVE, so each entry must line up with its enum member.
      /// </summary>
      [SerializeField, EnumArrayMapAttribute(typeof(CURVE))] AnimationCurve[] mCurves;
      /// <summary>
      /// Durations are in seconds; Tween turns each into a speed of 1 / duration.
      /// </summary>
      [SerializeField] float mDurAvatarIn = 1;
      [SerializeField] float mDurBubbleIn = 1;
      [SerializeField] float mDurBubbleOut = 1;
    
      /// <summary>
      /// Side of the current content's avatar, set only in AvatarSetup and read by every show and
      /// hide callback, so the bubble follows the avatar that speaks.
      /// </summary>
      DialogContent.SIDE mCurSide;
      CfgDialogContents mCfgDialog;
      /// <summary>
      /// True while a Tween coroutine runs; Next ignores presses during that time.
      /// </summary>
      bool mIsTweening;
      /// <summary>
      /// Cleared by ContentSet and set when the closing transition ends.
      /// </summary>
      bool mIsSequenceDone;
      WndModal mWndModal;
      WndTransition mWndTransition;
      
      //=========================================================================
      //INTERFACES
      public bool isDone { get { return mIsSequenceDone; } }
      //=========================================================================
      
      //=========================================================================
      //BEHAVIOUR
      void Awake()
      {
            mWndTransition = GetComponent<WndTransition>();
            // These handlers drive the modal tint and the done flag from the transition's progress
            // and end.
            mWndTransition.mOnTransitionUpdate += OnTransitionUpdate;
            mWndTransition.mOnTransitionEnd += OnTransitionDone;
            
            mWndModal = GetComponent<WndModal>();
            mBtnNext.OnClick += Next;

            // Every child anchor is attached to the shared tk2d camera and given the same (0, 60)
            // pixel offset.
            tk2dCameraAnchor[] anchors = GetComponentsInChildren<tk2dCameraAnchor>();
            Vector2 anchorOffset = new Vector2(0, 60);
            for(int i = 0; i < anchors.Length; i++)
            {
                  tk2dCameraAnchor anchor = anchors[i];
                  anchor.AnchorCamera = tk2dCamera.Instance.camera;
                  anchor.AnchorOffsetPixels = anchorOffset;
            }
            
            // Debug mode loads mockup content straight away so the window works without outside
            // setup.
            if(mDebug)
            {
                  ContentSet(CfgDialogContents.mockupContent);
            }
      }
      
      void Start()
      {
            TransitionIn();
      }
      //=========================================================================
      
      //=========================================================================
      //INTERFACES
      public void TransitionIn()
      {
            // Activated before the transition starts, since the window may have been hidden.
            gameObject.SetActive(true);
            mWndTransition.StartTransition(true);
      }
      
      public void ContentSet(CfgDialogContents contents)
      {
            gameObject.SetActive(true);
            mCfgDialog = contents;
            // Resets the done flag so a caller polling isDone waits for the new dialog.
            mIsSequenceDone = false;
      }
      
      public void ContentSetMockup()
      {
            // Unlike ContentSet, this neither activates the object nor clears the done flag.
            mCfgDialog = CfgDialogContents.mockupContent;
      }
      //=========================================================================
      
      //=========================================================================
      //HELPERS
      IEnumerator NextSequence()
      {
            // When IsContentInitialized reports true, the content is advanced and its avatar
            // scaled in before the speech step below.
            if(mCfgDialog.IsContentInitialized())
            {
                  mCfgDialog.ContentNext();
                  AvatarSetup();
                  yield return StartCoroutine(Tween(mDurAvatarIn, CURVE.EASE_IN_OUT_BACK, OnAvatarIn));
            }
            
            // A further line in the current content goes into its bubble; otherwise the bubble and
            // then the avatar leave, and the next content, if any, enters with its first line.
            if(mCfgDialog.SpeechNext())
            {
                  SpeechSet();
                  yield return StartCoroutine(Tween(mDurBubbleIn, CURVE.WHOBBLE, OnBubbleIn));
            }
            else 
            {
                  yield return StartCoroutine(Tween(mDurBubbleOut, CURVE.EASE_IN, OnBubbleOut));
                  yield return StartCoroutine(Tween(mDurAvatarIn, CURVE.EASE_OUT, OnAvatarOut));
                  if(mCfgDialog.ContentNext())
                  {
                        AvatarSetup();
                        yield return StartCoroutine(Tween(mDurAvatarIn, CURVE.EASE_IN_OUT_BACK, OnAvatarIn));
                        // The first line of the new content is taken without checking SpeechNext's
                        // result.
                        mCfgDialog.SpeechNext();
                        SpeechSet();
                        yield return StartCoroutine(Tween(mDurBubbleIn, CURVE.WHOBBLE, OnBubbleIn));
                  }
                  else if(mDebug)
                  {
                        // Debug mode restarts the same dialog instead of closing the window.
                        mCfgDialog.SequenceReset();
                  }
                  else
                  {
                        // Closes the window; OnTransitionDone then sets the done flag.
                        mWndTransition.StartTransition(false);
                  }
            }
      }
      
      void AvatarSetup()
      {
            mCurSide = mCfgDialog.ContentCur().mAvatarSide;
            DialogAvatar avatar = (mCurSide == DialogContent.SIDE.LEFT)? mAvatarL : mAvatarR;
            // The second argument is true only for the right side.
            avatar.AvatarSet(mCfgDialog.ContentCur().mAvatar, mCurSide == DialogContent.SIDE.RIGHT);
      }
      
      void OnTransitionUpdate(bool transIn, float ratio)
      {
            if(transIn)
            {
                  // Reversing the ratio on the way in means that, for a ratio climbing from 0 to
                  // 1, TintSet receives 1 down to 0.5 going in and 0.5 up to 1 going out; for
                  // example ratio 0.4 going in becomes 0.6 and gives 0.8.
                  ratio = 1 - ratio;
            }
            float alpha = 0.5f + (ratio * 0.5f);
            mWndModal.TintSet(alpha);
      }
      
      void OnTransitionDone(bool isTransIn)
      {
            if(!isTransIn)
            {
                  mIsSequenceDone = true;
            }
      }
      
      void SpeechSet()
      {
            DialogBubble bubble = (mCurSide == DialogContent.SIDE.LEFT)? mBubbleL : mBubbleR;
            bubble.ContentSet(mCfgDialog.SpeechCur());
      }
      
      IEnumerator Tween(float dur, CURVE curveType, System.Action<float> OnTween)
      {
            mIsTweening = true;
            // Speed in curve time per second: with dur 0.5, curveTime grows by 2 times the
            // smoothed frame time, about 30 frames at 60 fps.
            float vel = 1 / dur;
            float curveTime = 0;
            
            // Callbacks always see 0 first and exactly 1 last. The last call passes 1 rather than
            // the curve's end value, which lets OnAvatarOut and OnBubbleOut reach ratio 0 and hide
            // their objects.
            OnTween(0);
            
            AnimationCurve curve = mCurves[(int)curveType];
            while(curveTime < 1)
            {
                  float ratio = curve.Evaluate(curveTime);
                  OnTween(ratio);
                  curveTime += vel * Time.smoothDeltaTime;
                  yield return new WaitForEndOfFrame();
            }
            OnTween(1);
            
            mIsTweening = false;
      }
      
      void OnSlideLeft(float ratio)
      {
            // Slides the avatar from one width left of the origin to the origin while fading it
            // in; ratio 0.5 with width 200 puts it at x = -100.
            DialogAvatar avatar = (mCurSide == DialogContent.SIDE.LEFT)? mAvatarL : mAvatarR;
            Vector3 posOut = avatar.transform.localPosition;
            posOut.x = -avatar.width;
            Vector3 posIn = Vector3.zero;
            Vector3 posDelta = posIn - posOut;
            avatar.transform.localPosition = posOut + (ratio * posDelta);
            avatar.alpha = ratio;
      }
      
      void OnAvatarIn(float ratio)
      {
            DialogAvatar avatar = (mCurSide == DialogContent.SIDE.LEFT)? mAvatarL : mAvatarR;
            // Activated on the first callback, since OnAvatarOut deactivates it.
            if(!avatar.gameObject.activeSelf)
            {
                  avatar.gameObject.SetActive(true);
            }
            avatar.alpha = ratio;
            avatar.transform.localScale = new Vector3(ratio, ratio, 1);
      }
      
      void OnAvatarOut(float ratio)
      {
            DialogAvatar avatar = (mCurSide == DialogContent.SIDE.LEFT)? mAvatarL : mAvatarR;
            // Inverted so the curve drives the avatar from full size and alpha down to zero.
            ratio = 1 - ratio;
            avatar.alpha = ratio;
            avatar.transform.localScale = new Vector3(ratio, ratio, 1);
            // Exact zero comes from the final Tween call with 1, so the avatar is hidden only when
            // the tween finishes.
            if(ratio == 0)
            {
                  avatar.gameObject.SetActive(false);
            }
      }
      
      void OnBubbleIn(float ratio)
      {
            DialogBubble bubble = (mCurSide == DialogContent.SIDE.LEFT)? mBubbleL : mBubbleR;
            if(!bubble.gameObject.activeSelf)
            {
                  bubble.gameObject.SetActive(true);
            }
            
            bubble.transform.localScale = Vector3.one * ratio;
            // Rotation runs from -45 degrees at ratio 0 to none at ratio 1; ratio 0.5 gives -22.5.
            bubble.transform.localRotation = Quaternion.Euler(new Vector3(0,0,(ratio - 1) * 45));
      }
      
      void OnBubbleOut(float ratio)
      {
            DialogBubble bubble = (mCurSide == DialogContent.SIDE.LEFT)? mBubbleL : mBubbleR;
            ratio = 1 - ratio;
            bubble.transform.localScale = new Vector3(ratio, ratio, 1);
            if(ratio == 0)
            {
                  bubble.gameObject.SetActive(false);
            }
      }
      
      //=========================================================================
      //EVENTS
      public void Next()
      {
            // Presses during a tween are dropped so one animation finishes before the next step.
            if(mIsTweening)
            {
                  return;
            }
            StopCoroutine(NextSequence());
            StartCoroutine(NextSequence());
      }
      
      
      //=========================================================================
      //DEFINITIONS
      public enum CURVE
      {
            /// <summary>
            /// These values are indices into mCurves; changing them changes which curve each tween
            /// uses.
            /// </summary>
            EASE_IN_OUT_BACK = 0,
            STRETCH = 1,
            EASE_IN = 2,
            WHOBBLE = 3,
            EASE_OUT = 4
      }
}
