// The scene list: for each scene, the root objects it holds (the scenes themselves are not in the repository).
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
		// TODO(coordinator): controller root "ControlerGlobal" (mode Global) and "View" with the mode's view
		AddCanvas();
		AddEventSystem();
	}

	static void BuildPreview()
	{
		// TODO(coordinator): controller root "ControlerPreview" (mode Preview), "View" with the mode's view, the VR rig
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildExternalViewer()
	{
		// TODO(coordinator): controller root "ControlerExternalViewer" (mode ExternalViewer) and "View" with the mode's view
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildStepsEditor()
	{
		// TODO(coordinator): controller root "ControlerEditor" (mode StepEditor) and "View" with the mode's view
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
	}

	static void BuildModelViewer()
	{
		// TODO(coordinator): controller root "ControlerEditor" (mode ModelViewer) and "View" with the mode's view
		AddCanvas();
		AddEventSystem();
		AddMainCamera();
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
