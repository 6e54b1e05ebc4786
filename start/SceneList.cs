// The scene list: for each scene, the root objects it holds (the scenes themselves are not in the repository).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class SceneList
{
	public const string Global = "my3DplayerGlobal";
	public const string Preview = "my3DplayerPreview";
	public const string ExternalViewer = "my3DplayerExternalViewer";
	public const string StepsEditor = "my3DplayerStepsEditor";
	public const string ModelViewer = "my3DplayerModelViewer";

	// registers the five scenes with the engine (used by the start and by the tests)
	public static void Register()
	{
		SceneManager.RegisterScene(Global, BuildGlobal);
		SceneManager.RegisterScene(Preview, BuildPreview);
		SceneManager.RegisterScene(ExternalViewer, BuildExternalViewer);
		SceneManager.RegisterScene(StepsEditor, BuildStepsEditor);
		SceneManager.RegisterScene(ModelViewer, BuildModelViewer);
	}

	static void BuildGlobal()
	{
		AddControler<ControlerGlobal>(UserMode.Global);
		ViewGlobal view = AddView<ViewGlobal>();
		NestPublicationOptions(view);
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildPreview()
	{
		AddControler<ControlerPreview>(UserMode.Preview);
		ViewPreview view = AddView<ViewPreview>();
		SetSecondaryHandMenuButtons(view);
		SetVROptionsPanel(view);
		SetLaserLayers();
		NestFooterUnitLabel<Footer3DViewPreview>(view, "_Footer3DPrefab");
		NestFooterUnitLabel<FooterHeaderMinimalViewPreview>(view, "_FooterHeaderMinimalPrefab");
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildExternalViewer()
	{
		AddControler<ControlerExternalViewer>(UserMode.ExternalViewer);
		ViewExternalViewer view = AddView<ViewExternalViewer>();
		// the footer is a canvas of its own; its exploded view slider runs from 1 (the parts in place) upward
		Transform footer = NestFooterUnitLabel<FooterControlsViewExternalViewer>(view, "_FooterControlsExternalViewerPrefab");
		footer.gameObject.AddComponent<Canvas>();
		Slider exploded = footer.Find("_explodedViewSlider").GetComponent<Slider>();
		exploded.minValue = 1f;
		exploded.maxValue = 3f;
		SetSettingsMenuThumbnailPanel(view);
		AddCanvas();
		AddEventSystem();
		AddMainCamera().AddComponent<RuntimeGizmos.TransformGizmo>().enabled = false;
	}

	static void BuildStepsEditor()
	{
		AddControler<ControlerEditor>(UserMode.StepEditor);
		AddView<ViewEditor>();
		AddCanvas();
		AddEventSystem();
		AddMainCamera().AddComponent<RuntimeGizmos.TransformGizmo>().enabled = false;
	}

	static void BuildModelViewer()
	{
		AddControler<ControlerEditor>(UserMode.ModelViewer);
		AddView<ViewEditor>();
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	// the publication page prefab holds its password and expiry options in the box that it shows to unlimited organisations
	static void NestPublicationOptions(ViewGlobal view)
	{
		Transform prefab = Prefab<PublicationPageViewGlobal>(view, "_PublicationPagePrefab").transform;
		foreach (string option in new[] { "_passwordInputField", "_timeoutInputField", "_applyOptionsButton" })
			prefab.Find(option).SetParent(prefab.Find("_unlimitedOptionsContainer"), false);
	}

	// a footer prefab holds its measure unit label in a box that the footer shows and hides, not at its top
	static Transform NestFooterUnitLabel<T>(AbstractView view, string name) where T : Component
	{
		Transform prefab = Prefab<T>(view, name).transform;
		GameObject box = new GameObject("_mesureUnit", typeof(RectTransform));
		box.transform.SetParent(prefab, false);
		prefab.Find("_mesureUnitText").SetParent(box.transform, false);
		return prefab;
	}

	// the settings menu prefab holds the thumbnail panel of the ExternalViewer
	static void SetSettingsMenuThumbnailPanel(ViewExternalViewer view)
	{
		SettingsMenuExternalView menu = Prefab<SettingsMenuExternalView>(view, "_SettingsMenuPrefab");
		FieldInfo field = typeof(SettingsMenuExternalView).GetField("_printScreenPanel", BindingFlags.NonPublic | BindingFlags.Instance);
		Object.DestroyImmediate(((Component)field.GetValue(menu)).gameObject);
		GameObject panel = new GameObject("_printScreenPanel", typeof(RectTransform));
		panel.transform.SetParent(menu.transform, false);
		field.SetValue(menu, panel.AddComponent<UIPrintScreenExternalViewerPanel>());
	}

	// the radial menu prefab of the secondary hand holds its eight buttons per menu, and its media count in a badge
	static void SetSecondaryHandMenuButtons(ViewPreview view)
	{
		UISecondaryHandMenu menu = Prefab<UISecondaryHandMenu>(view, "_SecondaryHandMenuPrefab");
		menu.gameObject.AddComponent<Animator>();
		foreach (string list in new[] { "_buttonsClassicMenu", "_buttonsSandboxMenu", "_buttonsCrossSectionMenu" })
		{
			FieldInfo field = typeof(UISecondaryHandMenu).GetField(list, BindingFlags.NonPublic | BindingFlags.Instance);
			Object.DestroyImmediate(((List<GameObject>)field.GetValue(menu))[0]);
			GameObject container = new GameObject(list, typeof(RectTransform));
			container.transform.SetParent(menu.transform, false);
			List<GameObject> buttons = new List<GameObject>();
			for (int i = 0; i < 8; i++)
			{
				buttons.Add(new GameObject("_button" + i, typeof(RectTransform), typeof(Animator)));
				buttons[i].transform.SetParent(container.transform, false);
			}
			field.SetValue(menu, buttons);
		}
		GameObject badge = new GameObject("_mediaNb", typeof(RectTransform));
		badge.transform.SetParent(menu.transform, false);
		menu.transform.Find("_currentMediaNb").SetParent(badge.transform, false);
	}

	// the VR interface prefab holds the VR options in the panel that its menu animator opens, closed at first
	static void SetVROptionsPanel(ViewPreview view)
	{
		UI3DVR ui = Prefab<UI3DVR>(view, "_UI3DVRPrefab");
		GameObject options = ((Component)typeof(UI3DVR).GetField("_menuAnimator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui)).gameObject;
		options.AddComponent<MenuOptionsVR>();
		options.SetActive(false);
	}

	// the laser prefab of the VR hand hits the room's floor, the POI zone and, when it does not go through, the model;
	// its arc reaches across a room of a model in millimetres
	static void SetLaserLayers()
	{
		LaserPointerMy3dPlayer laser = ((GameObject)Resources.Load("Interface/Prefabs/VR/Laser")).GetComponent<LaserPointerMy3dPlayer>();
		SetField(laser, "_pointSpacing", 100f);
		SetField(laser, "_layerMaskIncludeThrough", (LayerMask)LayerMask.GetMask("VREnvironment", "VRZonePoi", "VRTP"));
		SetField(laser, "_layerMaskIncludeCollide", (LayerMask)LayerMask.GetMask("VREnvironment", "VRZonePoi", "VRTP", "Default"));
		SetField(laser, "_layerMaskObject3DOnly", (LayerMask)LayerMask.GetMask("Default"));
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// a prefab of the view written here in part: an inactive object with its component, in place of the blank one
	static T Prefab<T>(AbstractView view, string name) where T : Component
	{
		FieldInfo field = view.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		Object.DestroyImmediate((GameObject)field.GetValue(view));
		GameObject prefab = new GameObject(name, typeof(RectTransform));
		prefab.transform.SetParent(view.transform, false);
		prefab.SetActive(false);
		field.SetValue(view, prefab);
		return prefab.AddComponent<T>();
	}

	// the controller object is named like its class; its serialized mode is set as the scene would hold it
	static T AddControler<T>(UserMode mode) where T : AbstractControler
	{
		T controler = new GameObject(typeof(T).Name).AddComponent<T>();
		typeof(AbstractControler).GetField("_mode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controler, mode);
		return controler;
	}

	static T AddView<T>() where T : AbstractView
	{
		return new GameObject("View", typeof(RectTransform)).AddComponent<T>();
	}

	static GameObject AddCanvas()
	{
		GameObject go = new GameObject("Canvas", typeof(RectTransform));
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasScaler>();
		go.AddComponent<GraphicRaycaster>();
		go.layer = 5;
		return go;
	}

	static GameObject AddEventSystem()
	{
		GameObject go = new GameObject("EventSystem");
		go.AddComponent<EventSystem>();
		go.AddComponent<StandaloneInputModule>();
		return go;
	}

	static GameObject AddMainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.transform.position = new Vector3(0f, 1f, -10f);
		return go;
	}
}
