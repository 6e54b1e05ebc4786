// The scene list: for each scene, the root objects it holds (the scenes themselves are not in the repository).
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
		AddView<ViewGlobal>();
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildPreview()
	{
		AddControler<ControlerPreview>(UserMode.Preview);
		AddView<ViewPreview>();
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildExternalViewer()
	{
		AddControler<ControlerExternalViewer>(UserMode.ExternalViewer);
		ViewExternalViewer view = AddView<ViewExternalViewer>();
		NestFooterUnitLabel(view);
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

	// the footer prefab is a canvas of its own and holds its measure unit label in a box that the footer shows
	// and hides, not at its top
	static void NestFooterUnitLabel(ViewExternalViewer view)
	{
		Transform prefab = Prefab<FooterControlsViewExternalViewer>(view, "_FooterControlsExternalViewerPrefab").transform;
		prefab.gameObject.AddComponent<Canvas>();
		GameObject box = new GameObject("_mesureUnit", typeof(RectTransform));
		box.transform.SetParent(prefab, false);
		prefab.Find("_mesureUnitText").SetParent(box.transform, false);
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
