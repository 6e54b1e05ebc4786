// Stand-in for the highlighting effect asset: HighlightingEffect, the camera component switched on and off (state only, nothing is drawn).
using System;
using UnityEngine;

public class HighlightingEffect : MonoBehaviour
{
}
