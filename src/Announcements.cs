/*
 * Scrolls a vertical stack of announcement labels upward, cloning a prototype label for each
 * MessageAnnouncement received once Initialize subscribes. New labels are ordered by a frame-count
 * name and each is placed below the previous one with padding. Update moves every label up by
 * speed each frame, and Wrap sends the first label to the end of the list once it is no longer
 * visible. When disableScrollIfFits is set, scrolling stops while the cached widget bounds fit
 * inside the panel's clip range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Announcements : MonoBehaviour
{
    public float speed = 10;
    public float padding = 20;

    public UILabel prototypeLabel;
    public List<UILabel> labels;

    public bool disableScrollIfFits;
    public int debug;

    private UIPanel mPanel;
    private bool mCalculatedBounds;
    private Bounds mBounds;
    private Transform mTrans;

    /// <summary>
    /// Computed relative to mTrans, so Awake must run before the first read; stays cached until
    /// NewLabel or Clear resets the flag.
    /// </summary>
    public Bounds bounds { get {
        if(!mCalculatedBounds) {
            mCalculatedBounds = true;
            mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
        }

        return mBounds;
    } }

    protected virtual bool shouldScroll
    {
        get
        {
            if (!disableScrollIfFits)
            {
                return true;
            }

            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }

            Vector4 clipRange = mPanel.clipRange;
            Bounds b = bounds;
            // Half the clip height, or the full screen height when the clip has no height; e.g.
            // w=300 gives hy=150.
            float hy = (clipRange.w == 0f) ? Screen.height : clipRange.w * 0.5f;

            // A zero speed never scrolls, even when the content overflows.
            if (!Mathf.Approximately(speed, 0f))
            {
                if (b.min.y < clipRange.y - hy) return true;
                if (b.max.y > clipRange.y + hy) return true;
            }

            return false;
        }
    }

    void Awake()
    {
        mTrans = transform;
    }

    public void Initialize()
    {
        Messenger.Listen<MessageAnnouncement>(HandleAnnouncement, 0);
    }

    /// <summary>
    /// Unlike Clear, this leaves the cached bounds flag set.
    /// </summary>
    public void ResetAnnouncements()
    {
        labels.ForEach(l => { Destroy(l.gameObject); });
        labels.Clear();
        // The prototype shows only while no labels exist; NewLabel hides it again.
        prototypeLabel.gameObject.SetActive(true);
    }

    public void Clear()
    {
        labels.ForEach(l => { Destroy(l.gameObject); });
        labels.Clear();
        mCalculatedBounds = false;
        prototypeLabel.gameObject.SetActive(true);
    }

    void Update()
    {
        if (shouldScroll == true)
        {
            for (int i = 0; i < labels.Count; ++i)
            {
                labels[i].transform.localPosition += Vector3.up * speed * RealTime.deltaTime;
            }

            Wrap();
        }
    }

    void HandleAnnouncement(MessageAnnouncement message)
    {
        NewLabel(message.message);
    }

    UILabel NewLabel(string message)
    {
        UILabel label = Instantiate(prototypeLabel) as UILabel;
        label.transform.parent = prototypeLabel.transform.parent;
        label.transform.localPosition = prototypeLabel.transform.localPosition;
        label.transform.localRotation = prototypeLabel.transform.localRotation;
        label.transform.localScale = prototypeLabel.transform.localScale;
        // Sort orders these names by length, then as strings, so the frame count sets label order.
        label.name = string.Format("Ann-{0}", Time.renderedFrameCount);
        label.text = message;
        label.gameObject.SetActive(true);
        prototypeLabel.gameObject.SetActive(false);
        
        labels.Add(label);
        Sort();

        mCalculatedBounds = false;

        return label;
    }

    void Sort()
    {
        // OrderBy keeps labels of the same frame in the order they came.
        labels = labels.OrderBy(l => l.name.Length).ThenBy(l => l.name).ToList();
        labels.ForEach(l => { Reposition(l); });
    }

    void Wrap()
    {
        // Moves at most one label per frame.
        if (labels.Count > 0 && !labels[0].isVisible)
        {
            UILabel label = labels[0];
            labels.RemoveAll(l => l == label);
            labels.Add(label);

            Reposition(label);
        }
    }

    void Reposition(UILabel label)
    {
        // Gives -1 for the first label, or -2 if the label is not in the list; both fall back to
        // the prototype position.
        int prevIndex = labels.FindIndex(l => l == label) - 1;

        if (labels.Count == 0 || prevIndex < 0)
        {
            label.transform.localPosition = prototypeLabel.transform.localPosition;
        }
        else
        {
            // E.g. previous label at y=0 with height 30 and padding 20 puts this one at y=-50.
            label.transform.localPosition = labels[prevIndex].transform.localPosition - Vector3.up * (labels[prevIndex].height + padding);
        }
    }
}
