/*
 * Holds a bounded ulong counter and writes it as text to an ImageFont, animating changes with a
 * DOTween tween. ChangeTo starts the tween, which calls Update on each step to refresh the text at
 * a throttled rate and End on completion to snap to the target, refresh and send the SetReceiver
 * message. The text is rebuilt through ToString, so the format depends on the current IncType.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class BEImgNumber
{
    private bool bInChange;
    private float fAge;
    private ulong fTarget;
    private ulong fMin;
    private ulong fCurrent;
    private GameObject m_EventTarget;
    private string m_EventFunction;
    private GameObject m_EventParameter;

    private float fInc = 1f;
    private ulong fMax = 1;
    private IncType eType = IncType.VALUEwithMAX;
    /// <summary>
    /// Format string applied to the numeric types only; TIME ignores it.
    /// </summary>
    private string strFormat = "#,##0";
    private ImageFont UIText;
    private Tweener tween;
    private ulong updateindex = 0;
    private int sPoint;
    private int ePoint;
    private int skipindex = 0;

    public enum IncType
    {
        NONE = -1,			///< 아무일도 일어나지 않는다.
        VALUE,				///< 현재 발생된 값만 표시된다.
        VALUEwithMAX,		///< 현재 발생된 값과 최대값이 표시된다.
        TIME,				///< 시간이 "시:분:초" 로 표시된다.
    }

    /// <summary>
    /// Current and target both start at current, so nothing animates until ChangeTo.
    /// </summary>
    public BEImgNumber(IncType type, string _strFormat, ulong min, ulong max, ulong current)
    {
        Init(type, _strFormat, min, max, current);
    }
    public void Init(IncType type, string _strFormat, ulong min, ulong max, ulong current)
    {
        eType = type;
        strFormat = _strFormat;
        fMin = min;
        fMax = max;
        fCurrent = current;
        fTarget = current;
        bInChange = false;
    }
    public void AddUIText(ImageFont ui)
    {
        UIText = ui;
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
    }
    public void TypeSet(IncType type)
    {
        eType = type;
    }
    public IncType Type()
    {
        return eType;
    }
    public bool InChange()
    {
        return bInChange;
    }
    /// <summary>
    /// Fraction of the min..max range covered; min 0, max 200 and current 50 give 0.25.
    /// </summary>
    public float Ratio()
    {
        return (float)((float)(fCurrent - fMin) / (float)(fMax - fMin));
    }
    public float TargetRatio()
    {
        return (float)((float)(fTarget - fMin) / (float)(fMax - fMin));
    }
    public ulong Current()
    {
        return fCurrent;
    }
    public void setCurrent(ulong current)
    {
        fCurrent = current;
        if(UIText != null)
        {
            UIText.text = this.ToString();
        }
    }
    public ulong Min()
    {
        return fMin;
    }
    public ulong Max()
    {
        return fMax;
    }
    public void MaxSet(ulong value)
    {
        fMax = value;
    }
    public ulong Target()
    {
        return fTarget;
    }
    public override string ToString()
    {
        if (eType == IncType.VALUE)
        {
            return fCurrent.ToString(strFormat);
        }
        else if (eType == IncType.VALUEwithMAX)
        {
            return fCurrent.ToString(strFormat) + " / " + fMax.ToString(strFormat);
        }
        else if (eType == IncType.TIME)
        {
            // Treats the value as seconds and shows only the two largest nonzero units: 90061
            // gives "1D 1H", 3725 gives "1H 2M".
            int tm = (int)fCurrent;

            int day = tm / (60 * 60 * 24);
            if (day > 0)
                tm -= (day * (60 * 60 * 24));

            int hour = tm / (60 * 60);
            if (hour > 0)
                tm -= (hour * (60 * 60));

            int minute = tm / (60);
            if (minute > 0)
                tm -= (minute * (60));

            int second = tm;
            if (day > 0)
                return day.ToString() + "D " + hour.ToString() + "H";
            if (hour > 0)
                return hour.ToString() + "H " + minute.ToString() + "M";
            if (minute > 0)
                return minute.ToString() + "M " + second.ToString() + "S";

            return second.ToString() + "S";
        }
        return String.Empty;
    }

    public void ChangeTo(ulong target, float duration = 1.5f)
    {
        // A lower target first drops the current value to 90% of it, so the count always rises:
        // current 500 and target 300 give 270, then a count up to 300.
        if (fCurrent > target)
        {
            fCurrent = (ulong)(target * 0.9);
        }
        else if (fCurrent == target)
        {
            return;
        }

        // Clamping comes after the equality check, so that check sees the target before clamping.
        if (target < fMin) target = fMin;
        if (target > fMax) target = fMax;

        // fAge and fInc reset only when no change is in progress.
        if (!bInChange)
        {
            bInChange = true;
            fAge = 0f;
            fInc = 1;
        }
        fTarget = target;
        // Killing without completing keeps the old tween's End from firing and overwriting the new
        // target.
        if (tween != null && tween.IsPlaying())
            tween.Kill(false);

        // Range excludes its upper bound: the throttled window starts at 0-49 and ends at 51-99,
        // and skipindex is 1-8.
        sPoint = UnityEngine.Random.Range(0, 50);
        ePoint = UnityEngine.Random.Range(51, 100);
        skipindex = UnityEngine.Random.Range(1, 9);
        updateindex = 0;
        // Tweens fCurrent itself, so readers see the in-between values.
        tween = DOTween.To(() => fCurrent, x => fCurrent = x, target, duration)
                        .OnUpdate(() => Update(fCurrent))
                        .OnComplete(() => End());
    }

    public void ChangeDelta(ulong target)
    {
        // Adds to the pending target, so deltas given during a running count stack up.
        ChangeTo(fTarget + target);
    }

    /// <summary>
    /// Shows the target at once; a running tween still keeps writing fCurrent.
    /// </summary>
    public void HideText()
    {
        fCurrent = fTarget;
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
    }

    public void SkipCount()
    {
        // Killing with completion runs OnComplete, so End still sets the final value and notifies
        // the receiver.
        if(!tween.IsComplete())
            tween.Kill(true);
    }
    /**
     * 현재 값을 즉시 변경한다.
     * @param current 현재값.
     * @see BEImgNumber->Current();
    */
    public void UpdateImmediate(ulong current)
    {
        fCurrent = current;
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
        if (m_EventTarget != null)
        {
            m_EventTarget.SendMessage(m_EventFunction, m_EventParameter);
        }
    }
    /// <summary>
    /// Called from the tween's OnUpdate; returns at once when no change is running.
    /// </summary>
    public void Update(ulong f)
    {
        if (!bInChange) return;

        // Every 100 ticks the counter restarts and a new skip step is drawn.
        updateindex++;
        if(updateindex > 100)
        {
            updateindex = 0;
            skipindex = UnityEngine.Random.Range(1, 9);
        }
        // With sPoint 10, ePoint 60 and skipindex 4, ticks 11-59 refresh only on multiples of 4,
        // so the count appears to speed up mid-way.
        if(updateindex > (ulong)sPoint && updateindex < (ulong)ePoint)
        {
            if (updateindex % (ulong)skipindex != 0)
                return;
        }
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
    }
    private void HideTextEnd()
    {
        bInChange = false;
        fCurrent = 0;
        fTarget = 0;
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
    }

    private void End()
    {
        bInChange = false;
        // Snaps to the target so the last text shows the exact value.
        fCurrent = fTarget;
        if (UIText != null)
        {
            UIText.text = this.ToString();
        }
        if (m_EventTarget != null)
        {
            m_EventTarget.SendMessage(m_EventFunction, m_EventParameter);
        }
    }
    /// <summary>
    /// The receiver's function gets the parameter object through SendMessage at each End and
    /// UpdateImmediate.
    /// </summary>
    public void SetReceiver(GameObject target, string functionName, GameObject parameter)
    {
        m_EventTarget = target;
        m_EventFunction = functionName;
        m_EventParameter = parameter;
    }
}
