/*
 * One row of a dynamic setting list. It stores its index and the delete and select callbacks, and
 * its buttons report that index back through those callbacks. Selection is shown only by swapping
 * the background colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicElementListSettingMenuExternalView : MonoBehaviour
{
    [SerializeField] private LanguageText _languageID = null;
    [SerializeField] private TextMeshProUGUI _textContent = null;
    [SerializeField] private GameObject _icon = null;
    [SerializeField] private Button _buttonRemove = null;
    [SerializeField] private Button _mainButton = null;

    [SerializeField] private Image _backgroundImage = null;
    [SerializeField] private Sprite _spriteIcon = null;
    [SerializeField] private Color _backgroundUnSelectedColor = default;
    [SerializeField] private Color _backgroundSelectedColor = default;

    private bool _isSelected = false;
    /// <summary>
    /// Set once in SetUpElementList and never changed; rows are not renumbered after creation.
    /// </summary>
    private int _index = default;
    private Callback<int> _onClickRemove = null;
    private Callback<int> _onClickSelect = null;

    private void OnClickRemoveButton()
    {
        _onClickRemove?.Invoke(_index);
    }
    private void OnClickSelectButton()
    {
        _onClickSelect?.Invoke(_index);
    }

    /// <summary>
    /// Each call adds another listener to both buttons. Setting isSelectable to false disables only
    /// the main button, so the remove button still works.
    /// </summary>
    public void SetUpElementList(int index, string name, Callback<int> callbackRemove, Callback<int> callbackSelected = null, 
        bool isActiveIcon = false, Sprite iconSprite = null, bool isSelected = false, bool isSelectable = true)
    {
        _index = index;
        _icon.SetActive(isActiveIcon);
        _spriteIcon = iconSprite;
        // With the icon shown, the text's left edge moves 20 units right. Without it, offsetMin is
        // set to zero on both axes.
        _textContent.rectTransform.offsetMin = (isActiveIcon) ? new Vector2(20, _textContent.rectTransform.offsetMin.y) : Vector2.zero;
        _textContent.text = name;
        _onClickRemove = callbackRemove;
        _buttonRemove.onClick.AddListener(OnClickRemoveButton);
        _onClickSelect = callbackSelected;
        _mainButton.onClick.AddListener(OnClickSelectButton);
        _mainButton.interactable = isSelectable;
        _isSelected = isSelected;
        SetElementAsSelected(_isSelected);
    }

    public void SetElementAsSelected(bool isSelected)
    {
        _isSelected = isSelected;
        if (_isSelected)
        {
            _backgroundImage.color = _backgroundSelectedColor;
        }
        else
        {
            _backgroundImage.color = _backgroundUnSelectedColor;
        }
    }
}
