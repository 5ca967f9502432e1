using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The Text twin of BEImgNumber: rolls a ulong from its current value toward a target with a
/// DOTween tween, writes the formatted value to a Text as it goes, and sends a message to a
/// receiver when a count ends.
/// </summary>
public class BENumber
{
    public enum IncType
    {
        VALUE
    }

    private string strFormat;
    private ulong fMin;
    private ulong fMax;
    private ulong fCurrent;
    private ulong fTarget;
    private Text UIText;
    private Tweener tween;
    private GameObject m_EventTarget;
    private string m_EventFunction;
    private GameObject m_EventParameter;

    public BENumber(IncType type, string format, ulong min, ulong max, ulong current = 0)
    {
        strFormat = format;
        fMin = min;
        fMax = max;
        fCurrent = current;
        fTarget = current;
    }

    public void AddUIText(Text ui)
    {
        UIText = ui;
        Show();
    }

    public void SetReceiver(GameObject target, string functionName, GameObject parameter = null)
    {
        m_EventTarget = target;
        m_EventFunction = functionName;
        m_EventParameter = parameter;
    }

    public ulong Current()
    {
        return fCurrent;
    }

    /// <summary>
    /// True while a count is running.
    /// </summary>
    public bool isCountTween()
    {
        return tween != null && tween.IsActive() && tween.IsPlaying();
    }

    /// <summary>
    /// Counts from the shown value to the target (kept within min and max) over the duration.
    /// A count still running is stopped where it is and the new one goes on from there.
    /// </summary>
    public void ChangeTo(ulong target, float duration = 1.5f)
    {
        if (target < fMin) target = fMin;
        if (target > fMax) target = fMax;
        fTarget = target;
        if (tween != null && tween.IsActive())
        {
            tween.Kill(false);
        }
        tween = DOTween.To(() => fCurrent, x => fCurrent = x, target, duration)
                        .OnUpdate(() => Show())
                        .OnComplete(() => End());
    }

    /// <summary>
    /// Ends a running count at its target now; the receiver gets its message.
    /// </summary>
    public void CountComplete()
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill(true);
        }
    }

    public void SkipCount()
    {
        CountComplete();
    }

    /// <summary>
    /// Shows the target at once, without the receiver's message.
    /// </summary>
    public void HideText()
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill(false);
        }
        fCurrent = fTarget;
        Show();
    }

    /// <summary>
    /// Stops any count and clears the value to 0 at once.
    /// </summary>
    public void FastHideText()
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill(false);
        }
        fCurrent = 0;
        fTarget = 0;
        Show();
    }

    /// <summary>
    /// Sets the value at once and sends the receiver's message.
    /// </summary>
    public void UpdateImmediate(ulong current)
    {
        if (tween != null && tween.IsActive())
        {
            tween.Kill(false);
        }
        fCurrent = current;
        fTarget = current;
        Show();
        SendReceiver();
    }

    public override string ToString()
    {
        return fCurrent.ToString(strFormat);
    }

    private void End()
    {
        fCurrent = fTarget;
        Show();
        SendReceiver();
    }

    private void Show()
    {
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
    }

    private void SendReceiver()
    {
        if (m_EventTarget != null)
        {
            m_EventTarget.SendMessage(m_EventFunction, m_EventParameter);
        }
    }
}
