/*
 * Sizes a sliced speech-bubble sprite to fit its text and shifts the bubble to match. It also
 * fades the bubble, the arrow and the text together. Awake caches the child components and hides
 * the object; ContentSet shows it again.
 */
using UnityEngine;

public class DialogBubble : MonoBehaviour
{
    private tk2dSlicedSprite mBubble;
    private tk2dSprite mArrow;
    private tk2dTextMesh mContent;

    private Transform mTransform;

    /// <summary>
    /// Converts between sliced-sprite dimensions and world units through the sprite's texel height;
    /// for example, a texel height of 0.01 and a height of 200 give 2 units.
    /// </summary>
    public float bubbleHeightWorldUnits
    {
        get
        {
            return mBubble.CurrentSprite.texelSize.y * mBubble.dimensions.y;
        }
        set
        {
            Vector2 v = mBubble.dimensions;
            v.y = value / mBubble.CurrentSprite.texelSize.y;
            mBubble.dimensions = v;
        }
    }

    public float alpha
    {
        set
        {
            // The bubble's colour, with the new alpha, is also applied to the arrow.
            Color c = mBubble.color;
            c.a = value;
            mBubble.color = c;
            mArrow.color = c;

            c = mContent.color;
            c.a = value;
            mContent.color = c;
        }
    }

    public Transform transform { get { return mTransform; } }
   
    private void Awake()
    {
        mTransform = gameObject.GetComponent<Transform>();
        mBubble = gameObject.GetComponentInChildren<tk2dSlicedSprite>();
        mArrow = gameObject.GetComponentInChildren<tk2dSprite>();
        mContent = gameObject.GetComponentInChildren<tk2dTextMesh>();
        gameObject.SetActive(false);
    }
    
    public void ContentSet(string content)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        Vector3 lblPos = mContent.transform.localPosition;
        // The label's downward offset from the origin is used as padding above and below the text.
        float offset = -lblPos.y;

        mContent.text = content;
        float contentHeight = mContent.GetEstimatedMeshBoundsForString(content).size.y;
        // For example, a label at y = -0.2 with text 1.0 high gives a bubble 1.4 high.
        bubbleHeightWorldUnits = contentHeight + offset * 2f;

        {
            Transform bubbleTrans = mBubble.transform;
            Vector3 v = bubbleTrans.localPosition;
            // Sets the bubble's local y to half its height, for example 0.7 for a height of 1.4.
            v.y = bubbleHeightWorldUnits * 0.5f;
            bubbleTrans.localPosition = v;
        }
    }
}
