/*
 * Drives a picker panel that applies a colour or a material to the selected 3D elements, or only
 * reports a colour when opened through the Color overload of SetPanel.
 * SetPanel(Object3DElementEditor) picks the mode. In model viewer and external viewer modes it
 * opens the material tab, which builds icon buttons from a material tree loaded from a JSON
 * resource. Otherwise it opens the colour tabs, and a coroutine reads the starting colour one
 * frame later. Preset, RGB and palette picks all end in SetActualColorUI, which either fires the
 * OnUpdateColor callback or writes the colour into every element of the controller's selection
 * list. The tab handlers resize the panel through _rectTransform, which only
 * SetPanel(Object3DElementEditor) caches, so that overload must run before them.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIColorPanel : MonoBehaviour
{

      [SerializeField]
        private GameObject ActualColorGO;
        [SerializeField]
        private GameObject PresetTab;
        [SerializeField]
        private GameObject RVBTab;
        [SerializeField]
        private GameObject PaletteTab;
        [SerializeField]
        private GameObject MaterialTab;
        [SerializeField]
        private GameObject ColorTabGroup;
        [SerializeField]
        private Toggle ToggleTabPreset;
        [SerializeField]
        private Toggle ToggleTabRGB;
        [SerializeField]
        private Toggle ToggleTabPicker;
        [SerializeField]
        private GameObject TabPreset;
        [SerializeField]
        private GameObject textu;
        [SerializeField]
        private GameObject ButtonReturn;
        [SerializeField]
        private MaterialIconViewEditor MaterialPrefabButtonReturn;
        [SerializeField]
        private Toggle TabMaterial;
        [SerializeField]
        private Scrollbar MaterialScrollBar;
        [SerializeField]
        private float HeightMaterialPanel = 700;
        [SerializeField]
        private float HeightColorPredefinedPanel = 315;
        [SerializeField]
        private float HeightColorRGBPanel = 265;
        [SerializeField]
        private float HeightColorPalettePanel = 385;
        [SerializeField]
        private TMP_InputField InputTilingScale;
        [SerializeField]
        private GameObject MaterialParameters;

        [SerializeField]
        private GameObject MaterialsContainer;
        [SerializeField]
        private GridLayoutGroup _materialsContainerGridLayout;

        [SerializeField]
        private GameObject MaterialPrefab;
        [SerializeField]
        private GameObject RenitializeButton;
        [SerializeField]
        private GameObject PanelModifiedIcon;
        public Sprite[] _materialIcons;

        /// <summary>
        /// Scales the mouse offset from the palette image in OnClickPaletteButton before it is
        /// divided by the canvas scale ratio and used as a texture pixel coordinate.
        /// </summary>
        private const float uPx2pxRatio = 1.0666667f;

        /// <summary>
        /// Set after the first InstantiateMaterials call, so the JSON is parsed once and later
        /// calls only clear and rebuild the icons.
        /// </summary>
        private bool _materialsAlreadyInstantiate;
        /// <summary>
        /// Top level of the material tree; each MaterialElement can hold children in
        /// _ListMaterialElement. It stays null until InstantiateMaterials has loaded the resource.
        /// </summary>
        private List<MaterialElement> ListMatElement;
        private RectTransform _rectTransform;
        /// <summary>
        /// True after SetPanel(Color, ...). In that mode SetActualColorUI only updates the swatch
        /// and fires the callback, and writes nothing to the selection.
        /// </summary>
        private bool _isColorOnlyPanel;

    private Color _actualColor;
    public Color ActualColor
    {
        get { return _actualColor; }
        set { this._actualColor = value; }
    }

    private Object3DElementEditor _selectedObjects;
    /// <summary>
    /// Invoked with the alpha-set-by-user flag, and only in colour-only mode. OnDisable clears it,
    /// so a panel reopened by another caller keeps no handler from the previous opener.
    /// </summary>
    private Callback<bool> _onUpdateColor;
    public Callback<bool> OnUpdateColor
    {
        set { _onUpdateColor = value; }
    }

    private void OnDisable()
    {
        _onUpdateColor = null;
    }
    /// <summary>
    /// In viewer modes this shows the material tab and rebuilds its icons, then starts the search
    /// that highlights the current material. It fills the swatch and tiling scale from the first
    /// selection's own Renderer, else from a child Renderer, else uses white. Other modes show the
    /// colour tab and leave reading the colour to SetUp.
    /// </summary>
    public void SetPanel(Object3DElementEditor selectedObjects)
    {
        _isColorOnlyPanel = false;
        if (_rectTransform == null)
        {
            // Cached only here; OnCLickSwitchTab, OnClickMaterialTab and OnClickColorTab all
            // resize through it.
            _rectTransform = transform.GetComponent<RectTransform>();
        }

        this._selectedObjects = selectedObjects;
        // Relaunch Material
        if (AbstractControler.IsModelViewerMode || AbstractControler.IsExternalViewerMode)
        {
            TabMaterial.Set( true);
            OnClickMaterialTab();
            InstantiateMaterials();
            // Repeats the Renderer lookup to set the swatch, and starts the coroutine that finds
            // and selects the applied material's icon by name.
            GetMaterialElementFromComponent(selectedObjects);
            AbstractView.AbstractInstance.RepositionRightClickPopupAfterOneFrame();
            // Only the first selected element decides the displayed colour, even when several
            // elements are selected.
            if (selectedObjects.GetSelections()[0].GetGameObject().GetComponent<Renderer>() != null)
            {
                SetColorInUI(selectedObjects.GetSelections()[0].GetGameObject().GetComponent<Renderer>().material.color);
                if (_selectedObjects.GetMaterialedMaterial() != null)
                {
                    SetTilingScale(_selectedObjects.GetMaterialedMaterial().m_tilingScale);
                }
            }
            else if (selectedObjects.GetSelections()[0].GetGameObject().GetComponentInChildren<Renderer>() != null)
            {
                SetColorInUI(selectedObjects.GetSelections()[0].GetGameObject().GetComponentInChildren<Renderer>().material.color);
                if (_selectedObjects.GetMaterialedMaterial() != null)
                {
                    SetTilingScale(_selectedObjects.GetMaterialedMaterial().m_tilingScale);
                }
            }
            else
            {
                SetColorInUI(Color.white);
            }

            // Runs after the colour is set. It shows the tiling field only if some selected
            // element carries a material.
            InitInputTilingScale();
        }
        else
        {
            this.OnClickColorTab();
            // The coroutine runs on the ResourcesManager instance rather than on this behaviour.
            ResourcesManager.Instance.StartCoroutine(SetUp(selectedObjects));
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then chooses a colour. In viewer modes, a materialed
    /// selection gives its albedo colour. Otherwise an element with its own Renderer gives that
    /// renderer's material colour, and one without a Renderer or GameObject gives its highlight
    /// colour. While _isColorOnlyPanel is false, SetActualColorUI also writes the chosen colour
    /// back into every selected element.
    /// </summary>
    private IEnumerator<WaitForEndOfFrame> SetUp(Object3DElementEditor selectedObject)
        {
            yield return new WaitForEndOfFrame();

            if (selectedObject != null)
            {
                if (selectedObject.GetSelections()[0].GetGameObject() != null)
                {
                    if (selectedObject.GetSelections()[0].GetGameObject().GetComponent<Renderer>() != null)
                    {
                        if (AbstractControler.IsModelViewerMode || AbstractControler.IsExternalViewerMode)
                        {
                            if (selectedObject.IsMaterialed() == true)
                            {
                                SetActualColorUI(selectedObject.GetMaterialedMaterial().m_albedoColor);
                                // Ends the coroutine so the renderer colour below does not
                                // overwrite the albedo colour.
                                yield break;
                            }
                        }
                        SetActualColorUI(selectedObject.GetSelections()[0].GetGameObject().GetComponent<Renderer>().material.color);
                    }
                    else
                    {
                        SetActualColorUI(selectedObject.GetHighlightColor());
                    }
                }
                else
                {
                    SetActualColorUI(selectedObject.GetHighlightColor());
                }
            }
            else
            {
                SetActualColorUI(selectedObject.GetHighlightColor());
            }
        }

    public void ShowHideRenitializeButton(bool show)
    {
        RenitializeButton.SetActive(show);
    }
    
    /// <summary>
    /// Colour-only mode: the colour is shown and the callback fires at once. No selection is
    /// touched and _rectTransform is not needed.
    /// </summary>
    public void SetPanel(Color color, bool alphaSetByUser = false)
    {
        _isColorOnlyPanel = true;
        SetActualColorUI(color, alphaSetByUser);
    }

      /// <summary>
      /// On the first call, parses the "Materials/MaterialsToJson" text resource through JsonHelper
      /// into ListMatElement. On later calls it hides the return button and destroys the current
      /// icons, for example those of an opened folder. Both paths then create one icon per
      /// top-level element.
      /// </summary>
      private void InstantiateMaterials()
        {
            if (!_materialsAlreadyInstantiate)
            {
                TextAsset asset = (TextAsset)Resources.Load("Materials/MaterialsToJson");
                if (asset != null)
                {
                    string strFile = asset.ToString();
                    ListMatElement = JsonHelper.FromJson<MaterialElement>(strFile).ToList();
                }
                _materialsAlreadyInstantiate = true;
            }
            else
            {
                ButtonReturn.SetActive(false);
                // Iterating a Transform enumerates its direct children, so only the icons
                // themselves are destroyed.
                foreach (Transform elem in MaterialsContainer.GetComponent<Transform>())
                {
                    Destroy(elem.gameObject);
                }
            }

            foreach (MaterialElement elem in ListMatElement)
            {
                InstantiateAndInitMaterial(elem);
            }
        }

      private void InstantiateAndInitMaterial(MaterialElement matElement)
        {
            // Each icon is parented to the grid container and receives this panel along with its
            // element.
            MaterialIconViewEditor viewEditor = Instantiate(MaterialPrefab, MaterialsContainer.transform).GetComponent<MaterialIconViewEditor>();
            viewEditor.Init(matElement, this);
        }

        /// <summary>
        /// True switches to list rows of 220×35 with 1×4 spacing through SizeMaterialsContainer.
        /// False uses square cells, 102 in external viewer mode and 108 otherwise, with 4×4
        /// spacing.
        /// </summary>
        public void SetMaterialsContainerSizeLarge(bool isfolder)
        {
            if (isfolder)
            {
                SizeMaterialsContainer();
            }
            else
            {
                _materialsContainerGridLayout.cellSize = AbstractControler.IsExternalViewerMode ?  new Vector2(102,102) : new Vector2(108,108);
                _materialsContainerGridLayout.spacing = new Vector2(4, 4);
            }
        }

      /// <summary>
      /// Depth-first search for the list that holds the selected element. It recognises the element
      /// by the same child-list reference (List == compares references). It returns a new
      /// MaterialElement built from the match's name and that whole containing list, or null.
      /// Example: folder B inside top-level folder A. At the top level, A's list differs from B's,
      /// so it recurses into A's children, where B matches. It returns an element named B that
      /// wraps A's children, which the return button reopens.
      /// </summary>
      private MaterialElement GetMaterialElementsBack(MaterialElement matElementSeleted, List<MaterialElement> ListElement)
        {
            MaterialElement matEle = null;
            foreach (MaterialElement matElement in ListElement)
            {
                if (matElement._ListMaterialElement == matElementSeleted._ListMaterialElement)
                {
                    matEle = new MaterialElement(matElement._name, true, null, ListElement, true);
                    break;
                }
                else
                {
                // Overwrites matEle on every non-matching element, so only a successful recursion
                // stops the loop below.
                matEle = GetMaterialElementsBack(matElementSeleted, matElement._ListMaterialElement);
                }
                if (matEle != null)
                {
                    break;
                }
            }
            return matEle;
        }

        /// <summary>
        /// Uses the same own-then-child Renderer lookup as SetPanel. The name search starts only
        /// when a material is applied, and uses its full name.
        /// </summary>
        private void GetMaterialElementFromComponent(Object3DElementEditor selectedObjects)
        {

            // Material?
            if (selectedObjects.GetSelections()[0].GetGameObject().GetComponent<Renderer>() != null)
            {
                SetColorInUI(selectedObjects.GetSelections()[0].GetGameObject().GetComponent<Renderer>().material.color);
                if (_selectedObjects.GetMaterialedMaterial() != null)
                {
                    ResourcesManager.Instance.StartCoroutine(SetMaterialElementNameFromMaterialsJson(_selectedObjects.GetMaterialedMaterial().m_matFullName, ListMatElement, null));
                }
            }
            else if (selectedObjects.GetSelections()[0].GetGameObject().GetComponentInChildren<Renderer>() != null)
            {
                SetColorInUI(selectedObjects.GetSelections()[0].GetGameObject().GetComponentInChildren<Renderer>().material.color);
                if (_selectedObjects.GetMaterialedMaterial() != null)
                {
                    ResourcesManager.Instance.StartCoroutine(SetMaterialElementNameFromMaterialsJson(_selectedObjects.GetMaterialedMaterial().m_matFullName, ListMatElement, null));
                }

            }
            else
            {
                SetColorInUI(Color.white);
            }
        }

        /// <summary>
        /// Compares names lowercased with spaces removed; element names also have backslashes
        /// turned into underscores. Example: "Wood\Oak" becomes "wood_oak". A contained, non-folder
        /// name that equals the whole path gets selected. Any other contained name, such as a
        /// folder prefix, starts a nested coroutine over that element's children with it as the
        /// parent. Each recursion therefore runs as its own coroutine.
        /// </summary>
        private IEnumerator<WaitForSecondsRealtime> SetMaterialElementNameFromMaterialsJson(string pathname, List<MaterialElement> ListMat, MaterialElement matElement)
        {
            if (!string.IsNullOrEmpty(pathname))
            {
                int i = 0;
                foreach (MaterialElement mat in ListMat)
                {
                    if (pathname.ToLower().Replace(" ", "").Contains(mat._name.ToLower().Replace(" ", "").Replace('\\', '_')))
                    {
                        if (mat._isFolder == false && pathname.ToLower().Replace(" ", "") == mat._name.ToLower().Replace(" ", "").Replace('\\', '_'))
                        {
                            mat.IsSelected = true;
                            // Opens the enclosing folder so the selected icon is among the
                            // displayed ones.
                            if (matElement != null && matElement._isFolder == true)
                            {
                                OnClickMaterialPresetButton(matElement);
                            }
                            // Unscaled time, so the 0.25 s wait is unaffected by Time.timeScale.
                            yield return new WaitForSecondsRealtime(0.25f);
                            if (ListMat.Count != 0)
                            {
                                // Maps the index within the current list to a scrollbar value.
                                // Index 0 gives 1, and index 5 of 20 gives 1 − 5/20 = 0.75.
                                MaterialScrollBar.value = i == 0 ? 1 : 1 - (float)i / (float)ListMat.Count;
                            }
                        }
                        else
                        {
                            ResourcesManager.Instance.StartCoroutine(SetMaterialElementNameFromMaterialsJson(pathname, mat._ListMaterialElement, mat));
                        }
                    }
                    i++;
                }
            }
        }
 
     /// <summary>
     /// Opens a folder. It clears the icons, and when GetMaterialElementsBack finds a parent level
     /// it shows the return button initialised with that level and resets the scrollbar to 1. It
     /// then creates one icon per child.
     /// </summary>
     public void OnClickMaterialPresetButton(MaterialElement matElement)
        {
            ButtonReturn.SetActive(false);
            foreach (Transform elem in MaterialsContainer.GetComponent<Transform>())
            {
                Destroy(elem.gameObject);
            }

            MaterialElement newMatEle = GetMaterialElementsBack(matElement, ListMatElement);
            if (newMatEle != null)
            {
                ButtonReturn.SetActive(true);
                MaterialScrollBar.value = 1;
                MaterialPrefabButtonReturn.Init(newMatEle, this);
            }


            foreach (MaterialElement elem in matElement._ListMaterialElement)
            {
                InstantiateAndInitMaterial(elem);
            }
        }

       /// <summary>
       /// Applies the clicked material to every element of the selection list and marks the primary
       /// SelectedObjects as materialed. It then informs the controller for the current mode,
       /// refreshes the tree view and swatch, and reinitialises the tiling field.
       /// </summary>
       public void OnClickMaterialPresetButton(ModelEditorMaterial mem)
       {
        int imax = AbstractControler.AbstractInstance.GetSelectionList().Count;
        for(int i=0;i<imax;i++)
        {
            var SelectedElement = ((Object3DElementEditor)AbstractControler.AbstractInstance.GetSelectionList()[i]);

            SelectedElement.SetIsMaterialed(true);
            SelectedElement.SetMaterialedMaterial(new ModelEditorMaterial(mem), true);
        }

        ((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects).SetIsMaterialed(true);
        if (AbstractControler.IsEditorMode)
        {
            ControlerEditor.Instance.ChangeSelection(Object3DElement.ObjectParam.material);
        }
        SetActualMaterialUI(mem);
        InitInputTilingScale();
        if (AbstractControler.IsExternalViewerMode == true)
        {
            ControlerExternalViewer.Instance.ChangeSelection(Object3DElement.ObjectParam.material);
            ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
        }
       }

        private void SetActualMaterialUI(ModelEditorMaterial mem)
        {
            AbstractView.AbstractInstance.SetTreeViewNodeState();
            SetColorInUI(mem.m_albedoColor);
        }

        /// <summary>
        /// The point where every colour pick converges. Only in colour-only mode is _actualColor
        /// updated and the callback fired.
        /// </summary>
        private void SetActualColorUI(Color c, bool alphaIsSetByUser = false)
        {
            if(_isColorOnlyPanel)
            {
                ActualColorGO.GetComponent<Image>().color = c;

                RVBTab.GetComponent<UIRVBTab>().SetTabColor(c);
                _actualColor = c;
                _onUpdateColor?.Invoke(alphaIsSetByUser);

            }
            else
            {
                // Null entries in the selection list are skipped. After the loop the primary
                // SelectedObjects also receives a new material built from the colour, passing
                // false as the second argument.
                int imax = AbstractControler.AbstractInstance.GetSelectionList().Count;
                for(int i=0;i<imax;i++)
                {
                  var SelectedElement = ((Object3DElementEditor)AbstractControler.AbstractInstance.GetSelectionList()[i]);
                  if(SelectedElement != null) SelectedElement.SetMaterialedColor(c, true); 
                }

                ((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects).SetIsMaterialed(true);
                ((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects).SetMaterialedMaterial(new ModelEditorMaterial(c), false);
                // The editors write the colour into the step, or the default state in the model viewer.
                if (AbstractControler.IsEditorMode)
                {
                    ControlerEditor.Instance.ChangeSelection(Object3DElement.ObjectParam.material);
                }
                // Model viewer mode sends a notification string. External viewer mode instead
                // tells its controller the material changed and flags the current page as
                // modified.
                if (AbstractControler.IsModelViewerMode == true)
                {
                    ViewEditor.Instance.SendNotification("INTERNALM3PSYSAZA_NOTIFHighlight");
                }
                else if (AbstractControler.IsExternalViewerMode)
                {
                    ControlerExternalViewer.Instance.ChangeSelection(Object3DElement.ObjectParam.material);
                    ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
                }

                SetActualMaterialUI(new ModelEditorMaterial(c));
            }
        }

        /// <summary>
        /// Updates only the swatch and the RGB tab, with no callback and no write to the selection.
        /// Use it to display a colour that is already applied.
        /// </summary>
        private void SetColorInUI(Color c)
        {
            ActualColorGO.GetComponent<Image>().color = c;
            RVBTab.GetComponent<UIRVBTab>().SetTabColor(c);
        }

        /// <summary>
        /// Hides the tiling parameters, then shows them if any selected element has a material
        /// applied. With more than one element selected, the field shows "1" even if only one of
        /// them is materialed. With a single element it shows that element's scale.
        /// </summary>
        private void InitInputTilingScale()
        {
            MaterialParameters.SetActive(false);
            int imax = AbstractControler.AbstractInstance.GetSelectionList().Count;
            for(int i=0;i<imax;i++)
            {
               var SelectedElement = ((Object3DElementEditor)AbstractControler.AbstractInstance.GetSelectionList()[i]);

                if(SelectedElement.GetMaterialedMaterial() != null && SelectedElement.IsMaterialed())
                {
                    MaterialParameters.SetActive(true);
                    AbstractView.AbstractInstance.RepositionRightClickPopUp();

                    //multiselect
                    if(imax > 1)
                    {
                       InputTilingScale.text = "1";
                    }
                    else
                    {
                       InputTilingScale.text = SelectedElement.GetMaterialedMaterial().m_tilingScale.ToString();
                    }
                }
            }           
        }

        private void SetTilingScale(float tilingScale)
        {
            InputTilingScale.text = tilingScale.ToString();
        }

        /// <summary>
        /// Index 0 is the preset tab, 1 the RGB tab and 2 the palette tab. Any other index hides
        /// all three but uses the palette height. The panel grows by 40 when the tiling parameters
        /// are visible. Example: i = 1 with parameters shown gives 265 + 40 = 305.
        /// </summary>
        public void OnCLickSwitchTab(int i)
        {
            PresetTab.SetActive(i == 0);
            ToggleTabPreset.Set( i == 0);
            RVBTab.SetActive(i == 1);
            ToggleTabRGB.Set( i == 1);
            PaletteTab.SetActive(i == 2);
            ToggleTabPicker.Set( i == 2);
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, (i == 1 ? HeightColorRGBPanel : i == 0 ? HeightColorPredefinedPanel : HeightColorPalettePanel) + (MaterialParameters.activeInHierarchy ? 40 : 0)); 
        }
    


        /// <summary>
        /// Applies a scale only within 0.001 to 50. Above 50 the text is reset to "50", and at 0 or
        /// below it is set to "0.01". A value between 0 and 0.001 is neither applied nor corrected.
        /// </summary>
        public void OnInputTilingScaleChanged(string stTilingScale)
        {
            float tilingScale = Utils.ParseFloat(stTilingScale);

            if (tilingScale >= 0.001 && tilingScale <= 50)
            {

                int imax = AbstractControler.AbstractInstance.GetSelectionList().Count;
               for(int i=0;i<imax;i++)
                 {
                     var SelectedElement = ((Object3DElementEditor)AbstractControler.AbstractInstance.GetSelectionList()[i]);

                    if(SelectedElement.GetMaterialedMaterial() != null && SelectedElement.IsMaterialed())
                    {
                      ModelEditorMaterial material = SelectedElement.GetMaterialedMaterial();

                      //revert back old value
                      material.m_tiling = material.m_tiling * material.m_tilingScale;

                      //set new value
                      material.m_tilingScale = tilingScale;
                      material.m_tiling = material.m_tiling / material.m_tilingScale;
                      SelectedElement.SetMaterialedMaterial(material,true);
                    }
                 }
            }
            else if (tilingScale > 50)
            {
                InputTilingScale.text = "50";
            }
            else if (tilingScale <= 0)
            {
                InputTilingScale.text = "0.01";
            }
        }

        /// <summary>
        /// Below 0.1, or at exactly 0.1 when stepping down, the step is value/100; otherwise it is
        /// value/10. Shift multiplies the step by 10. The result is rounded to two decimals and
        /// then applied. Examples: 0.1 with −1 gives 0.09, 0.1 with +1 gives 0.2, and 1.0 with
        /// Shift and +1 gives 2.0.
        /// </summary>
        public void OnClickChangeValueOfTiling(int value)
        {
            float tilingScale = Utils.ParseFloat(InputTilingScale.text);
            
            if (tilingScale < 0.1f || (tilingScale <= 0.1f && value<0))
            {
                tilingScale += OnKeyShiftPress((float) value/100);
            }
            else
            {
                tilingScale += OnKeyShiftPress((float) value/10);
            }

            InputTilingScale.text = (Mathf.Round(tilingScale*100)/100).ToString();

            OnInputTilingScaleChanged(InputTilingScale.text);
        }
        /// <summary>
        /// Returns val unchanged unless either Shift key is held this frame, in which case it is
        /// multiplied by 10.
        /// </summary>
        public float OnKeyShiftPress(float val)
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                val *= 10;
            }
            return val;
        }

        /// <summary>
        /// Looks up a scene object named "Color" plus the number through GameObject.Find and reuses
        /// its Image colour.
        /// </summary>
        public void OnClickColorPresetButton(int nb)
        {
            var go = GameObject.Find("Color" + nb);
            OnClickColorPresetButton(go.GetComponent<Image>().color);
        }

        /// <summary>
        /// Alpha defaults to 255, so the colour is fully opaque.
        /// </summary>
        public void OnClickColorPresetButton(int r, int v, int b)
        {
            OnClickColorPresetButton(r, v, b, 255);
        }

        public void OnClickColorPresetButton(int r, int v, int b, int a)
        {
            // Color takes floats in 0..1, so the 0..255 ints are scaled down here.
            OnClickColorPresetButton(new Color(r / 255f, v / 255f, b / 255f, a / 255f));
        }

        public void OnClickColorPresetButton(Color c, bool alphaIsSetByUser = false)
        {
            SetActualColorUI(c, alphaIsSetByUser);
        }

        /// <summary>
        /// The offset is measured in screen pixels from the palette image's RectTransform position,
        /// then truncated to ints for GetPixel. Example: 50 px right and 30 px up at ratio 1 gives
        /// 53.33 and 32.0, so pixel (53, 32). GetPixel needs the sprite's texture to be readable.
        /// </summary>
        public void OnClickPaletteButton()
        {
            Vector3 imagePoint = textu.GetComponent<RectTransform>().position;
            Vector2 pointDist = new Vector2((Input.mousePosition.x - imagePoint.x)*uPx2pxRatio/AbstractView.AbstractInstance.GetRatioCanvasScale(), (Input.mousePosition.y - imagePoint.y)*uPx2pxRatio/AbstractView.AbstractInstance.GetRatioCanvasScale());
            Texture2D paletteTexture = textu.GetComponent<Image>().sprite.texture;
            Color pickedColor = paletteTexture.GetPixel((int)pointDist.x, (int)pointDist.y);
            SetActualColorUI(pickedColor);
        }

        /// <summary>
        /// Hides the colour group and every colour tab and shows the material tab at the material
        /// panel height.
        /// </summary>
        public void OnClickMaterialTab()
        {
            PresetTab.SetActive(false);
            RVBTab.SetActive(false);
            ColorTabGroup.SetActive(false);
            PaletteTab.SetActive(false);
            MaterialTab.SetActive(true);
            _rectTransform.sizeDelta = new Vector2( _rectTransform.sizeDelta.x, HeightMaterialPanel); 
        }

        /// <summary>
        /// Always opens on the preset tab. The material tab is hidden only in viewer modes, and the
        /// height adds 40 when the tiling parameters are visible.
        /// </summary>
        public void OnClickColorTab()
        {
            ColorTabGroup.SetActive(true);
            TabPreset.GetComponent<Toggle>().Set( true);
            PresetTab.SetActive(true);
            RVBTab.SetActive(false);
            PaletteTab.SetActive(false);
            if (AbstractControler.IsModelViewerMode || AbstractControler.IsExternalViewerMode)
            {
                MaterialTab.SetActive(false);
            }
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, HeightColorPredefinedPanel + (MaterialParameters.activeInHierarchy ? 40 : 0)); 
        }

      /// <summary>
      /// Removes the material from the primary SelectedObjects only, not from every entry of the
      /// selection list. It then notifies the controller and view for the active viewer mode and
      /// refreshes the tree view state.
      /// </summary>
      public void OnClickReinitializeChangeColor()
        {
            ((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects).SetIsMaterialed(false);
            ((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects).SetMaterialedMaterial(null, true);

            if(AbstractControler.IsModelViewerMode == true)
            {
                ControlerEditor.Instance.ChangeSelection(Object3DElement.ObjectParam.material);
                ViewEditor.Instance.SendNotification("INTERNALM3PSYSAZA_NOTIFColorDel");
            }

            if (AbstractControler.IsExternalViewerMode)
            {
                ControlerExternalViewer.Instance.ChangeSelection(Object3DElement.ObjectParam.material);
                ViewExternalViewer.Instance.SendNotification("INTERNALM3PSYSAZA_NOTIFColorDel");
            }

            AbstractView.AbstractInstance.SetTreeViewNodeState();
        }

      /// <summary>
      /// List layout used when a folder's contents are displayed as rows.
      /// </summary>
      private void SizeMaterialsContainer()
        {
            _materialsContainerGridLayout.cellSize = new Vector2(220, 35);
            _materialsContainerGridLayout.spacing = new Vector2(1, 4);
        }

}
