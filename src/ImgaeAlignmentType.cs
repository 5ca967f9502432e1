/*
 * Enum offering three alignment values: left, center and right.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public enum ImgaeAlignmentType{
  left,
  center,
  right,
}
