/*
 * Internal contract for an object whose text can be set and read.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

internal interface IBoard
{
    void SetText(string str);
    string GetText();
}
