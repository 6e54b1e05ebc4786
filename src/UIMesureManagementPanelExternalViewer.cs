/*
 * Lists the current page's rulers, one row per ruler, and removes a ruler when its row's delete
 * callback fires. Each row's label is built from the shortened names of the ruler's objects, and
 * its icon is chosen by ruler type. The generic list is created on first use and cleared on every
 * call, so the rows always mirror the list passed in. Removal marks the page modified and asks the
 * controller to drop the ruler animation at the row's index.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMesureManagementPanelExternalViewer : AbstractUIPanelExternalViewer
{
    #region Editable attributes

    [SerializeField] private Sprite _betweenPointsIcon;
    [SerializeField] private Sprite _lineEdgeIcon;
    [SerializeField] private Sprite _circleEdgeIcon;
    [SerializeField] private Sprite _circleDiameterEdgeIcon;
    [SerializeField] private Sprite _curveEdgeIcon;
    [SerializeField] private Sprite _angleEdgeIcon;
    [SerializeField] private Sprite _betweenPoints3AxisIcon;

    #endregion

    /// <summary>
    /// An empty list leaves the panel with no rows. A ruler with a second object shows both
    /// shortened names joined by " - ", and one whose second name is null shows only the first.
    /// </summary>
    public void SetRulers(List<RulerParameters> rulers)
    {
        if (_genericListExternalView == null)
        {
            // Created only on the first call; later calls reuse the same list.
            InstanceGenericList(1);
        }
        ClearList();

        for (int idx = 0; idx < rulers.Count; idx++)
        {
            InstantiateElementListWithIcon(ShotenNameInTwo(rulers[idx]._firstObjectName, 10, -1) + (rulers[idx]._secondObjectName != null ? " - " + ShotenNameInTwo(rulers[idx]._secondObjectName, 10, -1) : ""), RemoveRuler, null, false, false, GetIcon(rulers[idx]._type));
        }
    }

    /// <summary>
    /// A RulerType with no matching case returns null, and so does a case whose sprite was never
    /// assigned in the inspector.
    /// </summary>
    private Sprite GetIcon(RulerPreview.RulerType rulerType)
    {
        Sprite spriteReturn = null;

        switch (rulerType)
        {
            case RulerPreview.RulerType.BetweenPoints:
                spriteReturn = _betweenPointsIcon;
                break;
            case RulerPreview.RulerType.LineEdge:
                spriteReturn = _lineEdgeIcon;
                break;
            case RulerPreview.RulerType.CircleEdge:
                spriteReturn = _circleEdgeIcon;
                break;
            case RulerPreview.RulerType.CircleDiameterEdge:
                spriteReturn = _circleDiameterEdgeIcon;
                break;
            case RulerPreview.RulerType.CurveEdge:
                spriteReturn = _curveEdgeIcon;
                break;
            case RulerPreview.RulerType.AngleEdge:
                spriteReturn = _angleEdgeIcon;
                break;
            case RulerPreview.RulerType.BetweenPoints3Axis:
                spriteReturn = _betweenPoints3AxisIcon;
                break;
        }

        return spriteReturn;
    }

    /// <summary>
    /// The row index is used as the ruler index, so rows must stay in the same order as the rulers
    /// given to SetRulers.
    /// </summary>
    private void RemoveRuler(int index)
    {
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.RemoveAnimationOfTypeWithIndexInCurrentPage(AnimationType.Ruler, index);
    }
}
