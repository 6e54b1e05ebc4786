using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas scaler of the recorder canvas; gives the reference resolution the recorder renders at.
/// </summary>
public class CanvasScalerCustom : CanvasScaler
{
}
