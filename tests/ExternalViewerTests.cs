/*
 * Drives the ExternalViewer, and once the steps editor, with SceneRunner driver lines that send
 * web page messages, call handlers, click, type, press keys, move the mouse and answer file
 * dialogs, then checks labels, part transforms, the current page's model and what the server
 * keeps. Open loads a document and waits; Drive pauses a tenth of a second after each line so
 * frame-driven reactions land first. Rows and Text resolve hierarchy paths with GameObject.Find,
 * which sees only active objects, so tests open the global settings menu before reading under
 * Menu. SavedPages decodes the server's viewer data into one POI element per page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ExternalViewer edition against the servers' stand-in: the seed document opened, its pages built through the
/// header's, footer's and menus' controls and kept on the conversion server as viewer data; the web page's messages.
/// </summary>
public class ExternalViewerTests
{
	/// <summary>
	/// Panel names are appended to this prefix as they stand in the hierarchy, e.g. Menu +
	/// "_cameraPanel".
	/// </summary>
	const string Menu = "Canvas/_SettingsMenuPrefab(Clone)/";
	const string Footer = "_FooterControlsExternalViewerPrefab(Clone)/";

	// starts the ExternalViewer and opens the seed document from the web page
	static void Open(SceneRunner run, string link = "D1000")
	{
		run.Start(SceneList.ExternalViewer);
		// The link is either a bare document id or a full link carrying a server and flags, as the
		// first test shows.
		run.Drive("send ControlerExternalViewer OpenDocument " + link);
		Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
		// A further second after the loading screen closes, before the test acts on the scene.
		run.Wait(1f);
	}

	// a click where the part is seen on the screen, moved by that many pixels
	static string Click(string part, float dx = 0f, float dy = 0f)
	{
		// WorldToScreenPoint gives pixels from the bottom-left corner, so a positive dy moves the
		// click up; e.g. Click("Shaft", 40f, -10f) lands 40 px right of and 10 px below the
		// shaft's centre.
		Vector3 point = Camera.main.WorldToScreenPoint(ModelScene3D.FindSceneObject("Assembly/" + part).GetComponent<Renderer>().bounds.center);
		return "mouse " + (point.x + dx) + " " + (point.y + dy);
	}

	// driver lines, each followed by a short wait
	static void Drive(SceneRunner run, params string[] lines)
	{
		foreach (string line in lines)
		{
			run.Drive(line);
			// The pause after every line lets handlers that finish over later frames complete
			// before the next line or assert.
			run.Wait(0.1f);
		}
	}

	// the texts of a settings menu list's rows
	static string[] Rows(string panel)
	{
		// Find returns null, and the next line throws, when the panel is not open; rows come in
		// hierarchy order, the order the list shows.
		GameObject list = GameObject.Find(Menu + panel + "/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList");
		return list.GetComponentsInChildren<BasicElementListSettingMenuExternalView>().Select(row => row.transform.Find("_textContent").GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
	}

	static string Text(string path)
	{
		// TMP_Text is the base of both TextMeshPro components, so labels of either kind are read.
		return GameObject.Find(path).GetComponent<TMPro.TMP_Text>().text;
	}

	static ModelScenePOI Page
	{
		// The scene's current POI is the page shown; tests read its cameras, transform setters and
		// animations.
		get { return ModelExternalViewer.Instance.Scene.CurrentPOI; }
	}

	static Transform Part(string name)
	{
		return ModelScene3D.FindSceneObject("Assembly/" + name).transform;
	}

	// what the conversion server answers to an authenticated GET of edrawing/<query>
	static byte[] Held(LocalServer local, string query)
	{
		using (HttpClient http = new HttpClient())
		{
			// Each call authenticates anew: an empty POST, with the text between the first two
			// double quotes of the answer used as the key.
			string token = http.PostAsync(local.Server.Url + "/flow?module=portal&cmd=authenticate", new ByteArrayContent(new byte[0])).Result.Content.ReadAsStringAsync().Result.Split('"')[1];
			// The query must already hold its "?", since the key is appended with "&":
			// "viewerdata?id=D1000" becomes
			// "/edrawing/viewerdata?id=D1000&_AuthenticationKey=<key>".
			HttpResponseMessage answer = http.GetAsync(local.Server.Url + "/edrawing/" + query + "&_AuthenticationKey=" + token).Result;
			// A refused request gives null instead of throwing, so callers can poll before a
			// document or thumbnail exists.
			return answer.IsSuccessStatusCode ? answer.Content.ReadAsByteArrayAsync().Result : null;
		}
	}

	// the pages of the document's viewer data on the server (the saved scene's POI elements)
	static List<XElement> SavedPages(LocalServer local)
	{
		byte[] data = Held(local, "viewerdata?id=D1000");
		// No viewer data yet gives an empty list, so WaitUntil can poll before the first save.
		// Otherwise the UTF-8 body goes through DecodeViewerData before it parses as XML, and the
		// POI elements come in document order, one per page.
		return data == null ? new List<XElement>() : XDocument.Parse(ModelExternalViewer.DecodeViewerData(System.Text.Encoding.UTF8.GetString(data))).Descendants("POI").ToList();
	}

	static Vector3 Vector(XElement element)
	{
		// The explicit float conversion parses each element's text; a missing x, y or z throws.
		return new Vector3((float)element.Element("x"), (float)element.Element("y"), (float)element.Element("z"));
	}

	#region open a document
	[Fact]
	public void ADocumentOpensFromThePageOrFromItsLinkWithItsServerAndHiddenTreeAndTools()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.ExternalViewer);
			// waiting for a document: no examples popup on this (desktop) platform, no loading screen
			Assert.Contains("External viewer ready, waiting for a document", run.Output.ToString());
			Assert.Null(SceneRunner.Active<MobileWelcomePopupViewExternalViewer>());
			Assert.False(AbstractView.AbstractInstance.IsLoadingScreen);

			run.Drive("send ControlerExternalViewer OpenDocument D1000");
			// The loading screen is already up right after the message is sent.
			Assert.True(AbstractView.AbstractInstance.IsLoadingScreen);
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.NotNull(SceneRunner.Active<HeaderViewExternalViewer>());
			// The null from Find shows the header has no return button in this edition.
			Assert.Null(GameObject.Find("_HeaderPrefab(Clone)/_returnButton"));
			Assert.NotNull(SceneRunner.Active<FooterControlsViewExternalViewer>());
			Assert.NotNull(SceneRunner.Active<SettingsMenuMinimalExternalView>());
			Assert.NotNull(SceneRunner.Active<TreeView>());
			Assert.Equal("1", Text("Canvas/_SettingsMenuMinimalPrefab(Clone)/_currentPage"));
			Assert.Equal(new[] { "Base", "Shaft", "Cover" }, Part("Base").parent.Cast<Transform>().Select(t => t.name));

			// the start argument's link: another conversion server, tree and tools hidden
			run.Restart();
			// The configured address points elsewhere, so the OverrideServerUrl assert shows that
			// the server named in the link, the local one, is used; the link's fields are split by
			// '|'.
			EditorConfigConst.WELVOZOURL = "http://127.0.0.1:9/";
			Open(run, "m3p3dv:D1000|" + local.Server.Url + "|1|1");
			// The override is the link's URL with a trailing slash added.
			Assert.Equal(local.Server.Url + "/", My3DplayerManager.Instance.OverrideServerUrl);
			Assert.Null(SceneRunner.Active<TreeView>());
			Assert.Null(SceneRunner.Active<FooterControlsViewExternalViewer>());
			Assert.Null(SceneRunner.Active<SettingsMenuMinimalExternalView>());
			// The header stays but its settings plus button is inactive; transform.Find is used
			// because it also finds inactive children.
			Assert.False(GameObject.Find("_HeaderPrefab(Clone)").transform.Find("_plusButtonSettingMenu").gameObject.activeSelf);
			Assert.NotNull(Part("Cover"));
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region pages
	[Fact]
	public void PagesAreBuiltSavedOnTheServerAndFoundAgain()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			// The global menu is opened, a page added, that page duplicated, and the copy renamed
			// "Side view"; the copy is the third page, index 2 counting from zero.
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal",
				"call UIPageManagementPanelExternalViewer.OnClickNewPageButton",
				"call UIPageManagementPanelExternalViewer.OnClickDuplicateButton",
				"call UIInformationsPanelExternalViewer.EditTextInputField \"Side view\"");
			Assert.Equal(new[] { "Page 1", "Page 2", "Side view" }, Rows("_pageManagementPanel"));
			Assert.Equal(2, ControlerExternalViewer.Instance.GetCurrentPageIndex());
			Drive(run, "call UIInformationsPanelExternalViewer.OnClickSavePageButton");
			// Polls the server until the saved pages' Id elements hold the three names in this
			// order, since the save can land after this point.
			Assert.True(run.WaitUntil(() => SavedPages(local).Select(page => (string)page.Element("Id")).SequenceEqual(new[] { "Page 1", "Page 2", "Side view" })));

			// open the first page, then the next and the previous ones from the minimal menu
			Drive(run, "click " + Menu + "_pageManagementPanel/_navigationButton/_firstButton",
				"call SettingsMenuExternalView.OnClickSwitchGlobalToMinimalPanel",
				"call SettingsMenuMinimalExternalView.OnClickOpenNextPage");
			// The minimal menu's label counts from 1: "2" is page index 1.
			Assert.Equal("2", Text("Canvas/_SettingsMenuMinimalPrefab(Clone)/_currentPage"));
			Drive(run, "call SettingsMenuMinimalExternalView.OnClikcOpenPreviousPage", "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal");
			Assert.Equal(0, ControlerExternalViewer.Instance.GetCurrentPageIndex());

			// a change restored, then the page reset to empty
			Drive(run, "call UICamerasPanelExternalViewer.OnClickNewCameraButton", "call UIInformationsPanelExternalViewer.OnClickReloadPage", "call MessagePopupView.OnClickValidatePopup");
			Assert.Empty(Page.m_sceneCameraModel.m_cameraPositions);
			Drive(run, "call UICamerasPanelExternalViewer.OnClickNewCameraButton", "call UIInformationsPanelExternalViewer.OnClickSavePageButton");
			// This time the camera was saved before the reset, yet the reset still leaves no
			// positions and counts as an unsaved change.
			Drive(run, "call UIInformationsPanelExternalViewer.OnClickResetPageButton", "call MessagePopupView.OnClickValidatePopup");
			Assert.Empty(Page.m_sceneCameraModel.m_cameraPositions);
			Assert.True(ViewExternalViewer.Instance.HasCurrentPageModification);

			// the first page deleted (its unsaved reset dropped), then the document opened anew
			Drive(run, "click " + Menu + "_pageManagementPanel/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList/_basicElementList(Clone)/_buttonRemove",
				"call MessagePopupView.OnClickValidatePopup");
			// The deletion reaches the server, leaving 2 pages; the restart below shows these are
			// what a new open finds.
			Assert.True(run.WaitUntil(() => SavedPages(local).Count == 2));
			run.Restart();
			Open(run);
			// Of "Page 1", "Page 2" and "Side view", the first was removed.
			Assert.Equal(new[] { "Page 2", "Side view" }, ControlerExternalViewer.Instance.GetAllPagesNames());
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region cameras
	[Fact]
	public void APageCamerasAreAddedUpdatedSelectedSteppedAndRemoved()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			// SideView 1 moves the view; the wait of a second lets the camera arrive before the
			// new camera records it.
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", "call CameraManager.SideView 1");
			run.Wait(1f);
			Drive(run, "call UICamerasPanelExternalViewer.OnClickNewCameraButton", "call CameraManager.SideView 3");
			run.Wait(1f);
			Drive(run, "call UICamerasPanelExternalViewer.OnClickNewCameraButton");
			// Position 1 is camera 2's, taken from SideView 3; it must differ from camera 1's so
			// the removal check below can tell them apart.
			Vector3 side = Page.m_sceneCameraModel.m_cameraPositions[1].m_cameraPosition;
			Assert.Equal(new[] { "Camera 1", "Camera 2" }, Rows("_cameraPanel"));
			Assert.NotEqual(Page.m_sceneCameraModel.m_cameraPositions[0].m_cameraPosition, side);

			// the first camera selected, the view moved and saved into it, then the next camera
			Drive(run, "click " + Menu + "_cameraPanel/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList/_basicElementList(Clone)/_mainButton", "call CameraManager.SideView 5");
			run.Wait(1f);
			Drive(run, "call UICamerasPanelExternalViewer.OnClickSaveCameraButton");
			Assert.Equal(0, ModelSceneCamera.m_cameraPositionIndex);
			// Saving wrote the current relative camera position into the selected camera, index 0.
			Assert.Equal(CameraManager.Instance.GetCamRelativePos(), Page.m_sceneCameraModel.m_cameraPositions[0].m_cameraPosition);
			Drive(run, "call SettingsMenuExternalView.OnClickSwitchGlobalToMinimalPanel", "call SettingsMenuMinimalExternalView.OnClickOpenNextCamera");
			// Like pages, the camera label counts from 1.
			Assert.Equal("2", Text("Canvas/_SettingsMenuMinimalPrefab(Clone)/_currentCamera"));
			Drive(run, "call SettingsMenuMinimalExternalView.OnClikcOpenPreviousCamera");
			Assert.Equal(0, ModelSceneCamera.m_cameraPositionIndex);

			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", "click " + Menu + "_cameraPanel/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList/_basicElementList(Clone)/_buttonRemove",
				"call UIInformationsPanelExternalViewer.OnClickSavePageButton");
			// The first row's camera is removed and the remaining one is relabelled "Camera 1";
			// the saved position matching side shows it is the former camera 2.
			Assert.Equal(new[] { "Camera 1" }, Rows("_cameraPanel"));
			Assert.True(run.WaitUntil(() => SavedPages(local)[0].Element("Camera").Element("Positions").Elements().Count() == 1));
			// The saved position went through XML text, so it is compared within 1e-4 rather than
			// exactly.
			Assert.True(Vector3.Distance(side, Vector(SavedPages(local)[0].Element("Camera").Element("Positions").Element("Position").Element("CameraPosition"))) < 1e-4f);
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region parts moved
	[Fact]
	public void PartsMovedWithTheGizmoAreListedRemovedAndTheAssemblyReset()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			Vector3 shaft = Part("Shaft").position, cover = Part("Cover").position;
			// the shaft selected by a click, then moved up with the gizmo in transform mode; then the cover
			Drive(run, Click("Shaft"), "call FooterControlsViewExternalViewer.OnClickTranformButton true");
			Assert.True(ViewExternalViewer.Instance.IsTransformModeEnable());
			// Translate moves the selected part: 0.1 up for the shaft, then, once the cover is
			// picked, 0.2 along x.
			Drive(run, "call TransformGizmo.Translate 0 0.1 0", Click("Cover"), "call TransformGizmo.Translate 0.2 0 0");
			Assert.Equal(shaft + new Vector3(0f, 0.1f, 0f), Part("Shaft").position);
			Assert.Equal(cover + new Vector3(0.2f, 0f, 0f), Part("Cover").position);
			// One row per moved part, in the order moved, matching the page's transform setters.
			Assert.Equal(new[] { "Shaft", "Cover" }, Rows("_positionManagementgPanel"));
			Assert.Equal(new[] { "Assembly/Shaft", "Assembly/Cover" }, Page.m_scene3DModel.m_transformSetters.Select(s => s._fullName));

			// the shaft's move removed from the list: it is back, the cover stays
			Drive(run, "click " + Menu + "_positionManagementgPanel/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList/_basicElementList(Clone)/_buttonRemove");
			// Removing the first row restores the shaft's original position exactly, while the
			// cover keeps its move.
			Assert.Equal(shaft, Part("Shaft").position);
			Assert.Equal(new[] { "Cover" }, Rows("_positionManagementgPanel"));
			// The reset asks for confirmation; validating the popup completes it and puts the
			// cover back.
			Drive(run, "call FooterControlsViewExternalViewer.OnClickOnResetTransform", "call MessagePopupView.OnClickValidatePopup",
				"call FooterControlsViewExternalViewer.OnClickTranformButton false");
			Assert.Equal(cover, Part("Cover").position);
			Assert.False(ViewExternalViewer.Instance.IsTransformModeEnable());
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region measures
	// the labels of the measures shown in the scene
	static string[] Labels()
	{
		return Object.FindObjectsOfType<RulerPreview>().Select(r => r.gameObject.GetComponentInChildren<TMPro.TMP_Text>().text).ToArray();
	}

	/// <summary>
	/// Each tool is picked both by a click on its footer button and by the handler call with its
	/// mode number; the shaft and the base are then clicked as the two points.
	/// </summary>
	static string[] BetweenShaftAndBase => new[] { "click " + Footer + "_betweenPointsModeRuler", "call FooterControlsViewExternalViewer.OnClickOnChangeToolMode 4", Click("Shaft"), Click("Base") };

	[Fact]
	public void MeasuresAreTakenInEachToolModeListedInTheUnitAndRemoved()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			// between two points: two clicks, then the offset
			Drive(run, "call FooterControlsViewExternalViewer.OnClickMeasureButton true");
			Drive(run, BetweenShaftAndBase);
			// The third click, off the shaft, places the measure's offset and finishes it.
			Drive(run, Click("Shaft", 40f, -10f));
			// 3 axis: done on the second point; then an edge of the base in line mode, then its offset
			Drive(run, "click " + Footer + "_betweenPointsModeRuler", "call FooterControlsViewExternalViewer.OnClickOnChangeToolMode 4",
				"click " + Footer + "_3AxisModeRuler", "call FooterControlsViewExternalViewer.OnClickOn3AxisMode true", Click("Shaft"), Click("Cover"),
				"click " + Footer + "_3AxisModeRuler", "call FooterControlsViewExternalViewer.OnClickOn3AxisMode false");
			Drive(run, "click " + Footer + "_lineModeRuler", "call FooterControlsViewExternalViewer.OnClickOnChangeToolMode 3", Click("Base", 200f, 44f), Click("Base", 40f, 80f));
			// Rows are named after the parts measured, "first - second", or after the single part
			// for an edge.
			Assert.Equal(new[] { "Shaft - Base", "Shaft - Cover", "Base" }, Rows("_mesureManagementgPanel"));
			Assert.Equal(new[] { RulerPreview.RulerType.BetweenPoints, RulerPreview.RulerType.BetweenPoints3Axis, RulerPreview.RulerType.LineEdge },
				ControlerExternalViewer.Instance.AnimationManager.GetRulersParametersFromAnimations().Select(r => r._type));
			Assert.Equal("3", Text(Footer + "_rulerCounterText"));
			// the model's real lengths, in mm and in m: the base's front edge is 200 mm long
			Assert.Equal("mm", Text(Footer + "_mesureUnit/_mesureUnitText"));
			// In mm, the first label reads "91.7" and the edge measure "200".
			Assert.Equal(("91.7", "200"), (Labels()[0], Labels()[2]));
			Drive(run, "call ControlerExternalViewer.SetMeasureUnit m");
			Assert.Equal("m", Text(Footer + "_mesureUnit/_mesureUnitText"));
			// The same lengths in m: 91.7 mm is 0.0917 m, shown "0.1", and 200 mm is shown "0.2",
			// so these labels are rounded to one decimal.
			Assert.Equal(("0.1", "0.2"), (Labels()[0], Labels()[2]));

			// the edge modes need edges of their kind: a radius on a box measures nothing
			Drive(run, "click " + Footer + "_radiusModeRuler", "call FooterControlsViewExternalViewer.OnClickOnChangeToolMode 2", Click("Shaft"));
			// Still 3 rows: a radius-mode click on the shaft adds no measure.
			Assert.Equal(3, Rows("_mesureManagementgPanel").Length);

			// a measure being drawn is cancelled; one removed from the list while another is drawn; then all removed
			Drive(run, "call FooterControlsViewExternalViewer.OnClickCancelRuler");
			// Cancel drops the measure being drawn and leaves the ruler module inactive.
			Assert.False(ControlerExternalViewer.Instance.IsRulerModuleActive());
			Drive(run, BetweenShaftAndBase);
			// While the new shaft–base measure waits for its offset, the first row is removed; the
			// offset click then finishes the new one, which joins the end of the list.
			Drive(run, "click " + Menu + "_mesureManagementgPanel/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList/_basicElementList(Clone)/_buttonRemove", Click("Shaft", 40f, -10f));
			Assert.Equal(new[] { "Shaft - Cover", "Base", "Shaft - Base" }, Rows("_mesureManagementgPanel"));
			Drive(run, "call FooterControlsViewExternalViewer.OnClickOnResetRuler");
			// Reset clears the list, the page's ruler animations and the RulerPreview objects in
			// the scene.
			Assert.Empty(Rows("_mesureManagementgPanel"));
			Assert.Empty(ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Ruler));
			Assert.Empty(Object.FindObjectsOfType<RulerPreview>());
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region annotations
	[Fact]
	public void AnAnnotationIsCreatedOnAPartEditedColouredAndDeletedUnderItsAuthorsName()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			Drive(run, "call FooterControlsViewExternalViewer.OnClickAnnotationButton true");
			// Turning annotations on shows the user name panel first; the name is typed and
			// validated before the annotation is started.
			Assert.True(GameObject.Find(Footer + "_annotationUserNamePanel").activeSelf);
			Drive(run, "type " + Footer + "_annotationUserNameInputField Alice", "call FooterControlsViewExternalViewer.OnClickValidateUserName",
				"call FooterControlsViewExternalViewer.OnClickOnNewAnnotation", "call FooterControlsViewExternalViewer.OnClickPositionAnnotationButton true",
				Click("Shaft"), Click("Shaft", 140f, 38f));
			// In position mode the first click picks the target part and the second, offset from
			// it, places the label.
			Assert.Equal("Shaft", Text(Footer + "_targetName"));
			// The creation label ends with the validated name.
			Assert.EndsWith(" - Alice", Text(Footer + "_creation"));

			Drive(run, "type " + Footer + "_annotationMessageInputField \"Check the shaft\"", "call FooterControlsViewExternalViewer.OnEndEditingMessageAnnotation",
				"call FooterControlsViewExternalViewer.OnClickOnInsertMetadataButton",
				"click " + Footer + "_useColorAnnotationToggle", "call FooterControlsViewExternalViewer.OnClickUseColorAnnotation",
				"call FooterControlsViewExternalViewer.OnClickColorAnnotationButton", "call UIColorPanel.OnClickColorPresetButton 255 0 0 255",
				"call FooterControlsViewExternalViewer.OnClickValidateColor");
			ModelScene3DAnnotationAnimation annotation = (ModelScene3DAnnotationAnimation)ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Annotation).Single();
			// The metadata button appended the part's metadata to the message as "[Text] key :
			// value" entries, the last one Mass.
			Assert.StartsWith("Check the shaft [Text] PartNumber : P-200", annotation.m_message);
			Assert.EndsWith("[Text] Mass : 0.51 kg", annotation.m_message);
			// The preset 255 0 0 255 becomes Color.red.
			Assert.Equal(Color.red, annotation.m_backgroundColor);
			Assert.Equal(("Alice", "Alice", "Assembly/Shaft"), (annotation.m_creatorName, annotation.m_lastUpdateName, annotation.m_fullNameGameObject));
			// The row shows the target's name and the message shortened, with "[...]" between its
			// start and its end.
			Assert.Equal(new[] { "Shaft - Check [...].51 kg" }, Rows("_annotationManagementgPanel"));
			Assert.Equal("1", Text(Footer + "_annoationCounterText"));

			Drive(run, "click " + Menu + "_annotationManagementgPanel/_prefabGameObjectGenericListExternalViewer(Clone)/_parentContainerList/_basicElementList(Clone)/_buttonRemove");
			Assert.Empty(Rows("_annotationManagementgPanel"));
			// Removing the row removes the annotation from the scene and from the page.
			Assert.Empty(Object.FindObjectsOfType<AnnotationAnimation>());
			Assert.Empty(ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Annotation));
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region cross section and exploded view
	[Fact]
	public void CrossSectionAndExplodedViewArePageAnimations()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			float coverY = Part("Cover").position.y;
			Drive(run, "call FooterControlsViewExternalViewer.OnClickCrossSectionButton true",
				"click " + Footer + "_xAxisCrossSectionToggle", "click " + Footer + "_yAxisCrossSectionToggle", "call FooterControlsViewExternalViewer.OnSelectAxisCrossSectionValue",
				"type " + Footer + "_crossSectionSlider 0.3", "call FooterControlsViewExternalViewer.OnEndCrossSectionSlider 0.3",
				"click " + Footer + "_inverseCrossSectionToggle", "call FooterControlsViewExternalViewer.OnClickOnInverseCrossSection");
			// 1.5 s lets the section animation finish before its end state is checked.
			run.Wait(1.5f);
			ModelScene3DCrossSectionAnimation section = (ModelScene3DCrossSectionAnimation)ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.CrossSection).Single();
			// x then y were clicked, and the forward axis is up; the slider value 0.3 was set both
			// by typing and by the end-of-slide handler.
			Assert.Equal(Vector3.up, section.m_forwardAxis);
			Assert.True(section.m_isInversed);
			// the shaders cut at the plane, and at the end of the animation the meshes are cut there too
			Assert.True(Shader.IsKeywordEnabled("CLIP_PLANE"));
			Assert.True(Vector3.Distance(section.m_finalPosition, Shader.GetGlobalVector("_SectionPoint")) < 1e-3f);
			// Casting Vector3.up to Vector4 gives (0, 1, 0, 0), the form in which the plane's
			// normal is compared.
			Assert.Equal((Vector4)Vector3.up, Shader.GetGlobalVector("_SectionPlane"));
			Assert.NotNull(Object.FindObjectOfType<SlicerModule>());

			// section only: the shaders move to the start, only the cut shows
			Drive(run, "click " + Footer + "_sliceOnlyToggle", "call FooterControlsViewExternalViewer.OnClickShowSliceOnlyCrossSection");
			run.Wait(1.5f);
			section = (ModelScene3DCrossSectionAnimation)ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.CrossSection).Single();
			Assert.True(section.m_sectionOnly);
			// With section only, the shader point sits at the animation's start position instead
			// of its final one.
			Assert.Equal((Vector4)section.m_startPosition, Shader.GetGlobalVector("_SectionPoint"));

			// exploded view: the parts at twice their distance from the assembly's centre
			Drive(run, "call FooterControlsViewExternalViewer.OnClickExplodedViewButton true", "type " + Footer + "_explodedViewSlider 2", "call FooterControlsViewExternalViewer.UpdateExplodedView");
			run.Wait(1.5f);
			// With a factor of 2 the expected height is coverY * 2, compared to 3 decimals.
			Assert.Equal(coverY * 2, Part("Cover").position.y, 3);
			Assert.Equal(2f, ((ModelScene3DExplodedViewAnimation)ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Exploded).Single()).m_distance);
			Drive(run, "call FooterControlsViewExternalViewer.OnClickOnCloseParametersPanel", "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", "call UIInformationsPanelExternalViewer.OnClickSavePageButton");
			// The saved page's animations are in the order they were added, cross section then
			// exploded.
			Assert.True(run.WaitUntil(() => SavedPages(local)[0].Element("Scene3D").Element("Animations").Elements().Select(a => a.Name.LocalName).SequenceEqual(new[] { "CrossSection", "Exploded" })));

			Drive(run, "call FooterControlsViewExternalViewer.OnClickExplodedViewButton true", "call FooterControlsViewExternalViewer.OnClickOnResetExplodedView",
				"call FooterControlsViewExternalViewer.OnClickCrossSectionButton true", "call FooterControlsViewExternalViewer.OnClickOnResetCrossSection");
			Assert.Empty(Page.m_scene3DModel.m_animations);
			// After both resets the cover is back within 4 decimals and the shaders no longer
			// clip.
			Assert.Equal(coverY, Part("Cover").position.y, 4);
			Assert.False(Shader.IsKeywordEnabled("CLIP_PLANE"));
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region colours and materials
	[Fact]
	public void APartsColourOrMaterialFromThePresetsIsKeptInThePage()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			// Renderer.material gives the renderer's own material instance, so colours read here
			// follow changes made to that renderer.
			Color original = Part("Shaft").GetComponent<Renderer>().material.color;
			// the shaft selected, the metals folder opened and its first material (steel) picked, then its tiling
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", Click("Shaft"),
				"click " + Menu + "_colorPanel/MaterialsContainer/MaterialPrefab(Clone)/_button", "click " + Menu + "_colorPanel/MaterialsContainer/MaterialPrefab(Clone)/_button",
				"call UIColorPanel.OnClickChangeValueOfTiling 5");
			ModelScene3DMaterialAnimation material = (ModelScene3DMaterialAnimation)ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Material).Single();
			// The page's material animation stores the picked material and its tiling scale; the
			// handler got 5 and the stored scale is 1.5.
			Assert.Equal(("Metals_Steel", 1.5f), (material.m_material.m_matFullName, material.m_material.m_tilingScale));
			Assert.Equal(new Color(0.55f, 0.56f, 0.58f, 1f), Part("Shaft").GetComponent<Renderer>().material.color);

			// a colour preset, kept when the page is played again (another page opened and back)
			Drive(run, "call UIColorPanel.OnClickColorPresetButton 0 0 255 255", "call UIPageManagementPanelExternalViewer.OnClickNewPageButton", "call MessagePopupView.OnClickValidatePopup");
			run.Wait(1f);
			Assert.Equal(original, Part("Shaft").GetComponent<Renderer>().material.color);
			Drive(run, "click " + Menu + "_pageManagementPanel/_navigationButton/_firstButton");
			run.Wait(1f);
			Assert.Equal(Color.blue, Part("Shaft").GetComponent<Renderer>().material.color);
			// The saved page holds the albedo's blue channel as 1, so the preset reached the
			// server.
			Assert.Equal(1f, (float)SavedPages(local)[0].Element("Scene3D").Element("Animations").Element("Material").Element("Material").Element("AlbedoColor").Element("b"));

			// after a new start, the page's colour has its reset button, which gives the part its own colour back and
			// the page no material; a part without colour has none
			run.Restart();
			Open(run);
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", Click("Cover"));
			// The cover never had a colour set, so no reset button shows for it.
			Assert.Null(GameObject.Find(Menu + "_colorPanel/RenitializeButton"));
			Drive(run, Click("Shaft"));
			Assert.NotNull(GameObject.Find(Menu + "_colorPanel/RenitializeButton"));
			// The tiling scale comes back with the page and shows as "1.5".
			Assert.Equal("1.5", GameObject.Find(Menu + "_colorPanel/InputTilingScale").GetComponent<TMPro.TMP_InputField>().text);
			Drive(run, "call UIColorPanel.OnClickReinitializeChangeColor");
			Assert.Equal(original, Part("Shaft").GetComponent<Renderer>().material.color);
			Assert.Empty(ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Material));
			// then a quit, without an error
			PlayerLoop.Run(new System.IO.StringReader("quit"));
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region thumbnail
	[Fact]
	public void TheThumbnailIsAScreenshotOrAnImageFileSentShownAndSaved()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			string image = System.IO.Path.Combine(run.DataFolder, "picture.png"), saved = System.IO.Path.Combine(run.DataFolder, "saved.png");
			// A 64 × 32 PNG made from a fresh texture, written to the run's data folder to be
			// opened later.
			System.IO.File.WriteAllBytes(image, new Texture2D(64, 32).EncodeToPNG());
			RawImage picture = null;
			// a page saved, then the thumbnail panel opened: no thumbnail yet, and no error shown for it
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", "call UIInformationsPanelExternalViewer.OnClickSavePageButton", "call SettingsMenuExternalView.ShowSubPanelGlobalSetting 2");
			run.Wait(1f);
			picture = GameObject.Find(Menu + "_printScreenPanel/_imagePicture").GetComponent<RawImage>();
			// The RawImage is looked up once and reused; its texture stays null until a thumbnail
			// exists.
			Assert.Null(picture.texture);
			Assert.Null(SceneRunner.Active<MessagePopupView>());
			Assert.NotEmpty(SavedPages(local));

			Drive(run, "call UIPrintScreenExternalViewerPanel.OnClickTakeScreenShot");
			Assert.True(run.WaitUntil(() => picture.texture != null));
			// The screenshot has the screen's size, 1920 × 1080 in this run.
			Assert.Equal((1920, 1080), (picture.texture.width, picture.texture.height));

			// an image file: cancelled without an answer, then opened
			Drive(run, "call UIPrintScreenExternalViewerPanel.OnClickOpenImage", "file " + image, "call UIPrintScreenExternalViewerPanel.OnClickOpenImage");
			Assert.True(run.WaitUntil(() => picture.texture.width == 64));
			// The server keeps the opened file's bytes unchanged as the document's thumbnail.
			Assert.Equal(System.IO.File.ReadAllBytes(image), Held(local, "thumbnail-download?id=D1000&filename=thumbnail.png"));
			Drive(run, "file " + saved, "call UIPrintScreenExternalViewerPanel.OnClickSaveImage");
			Assert.True(run.WaitUntil(() => System.IO.File.Exists(saved)));
			Texture2D written = new Texture2D(2, 2);
			// LoadImage resizes the 2 × 2 texture to the PNG's size, so 64 × 32 shows that the
			// opened image, not the screenshot, was saved.
			written.LoadImage(System.IO.File.ReadAllBytes(saved));
			Assert.Equal((64, 32), (written.width, written.height));
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region menus and tree view (the information panel: pages)
	[Fact]
	public void TheMenusTheTreeViewAndItsIsolation()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			const string Nodes = "Canvas/_TreeViewPrefab(Clone)/_nodesContainer/";
			// The tree window is opened and unfolded before its node buttons are clicked by path.
			Drive(run, "call TreeView.OnClickOpenWindow", "call TreeView.FoldUpTreeListView false", "click " + Nodes + "NodeShaft/_selectButton");
			Assert.Equal(new[] { "Assembly/Shaft" }, AbstractControler.AbstractInstance.GetSelectionList().Select(e => e.GetRecursiveName()));
			Assert.True(GameObject.Find(Nodes + "NodeShaft/_selectedBackground").activeSelf);
			Drive(run, "click " + Nodes + "NodeCover/_visibilityToggle");
			// The visibility toggle hides the cover by disabling its renderer.
			Assert.False(Part("Cover").GetComponent<Renderer>().enabled);

			// isolation typed in the tree view, left by its button
			Drive(run, "type Canvas/_TreeViewPrefab(Clone)/_isolationInputField base", "call ControlerExternalViewer.IsolateObjects base");
			// Isolation typed as "base" leaves only the Base's renderer enabled.
			Assert.Equal(new[] { true, false, false }, new[] { "Base", "Shaft", "Cover" }.Select(p => Part(p).GetComponent<Renderer>().enabled));
			Drive(run, "click Canvas/_ExitIsolationUiPrefab(Clone)");
			Assert.Null(GameObject.Find("Canvas/_ExitIsolationUiPrefab(Clone)"));
			Assert.Equal("", GameObject.Find("Canvas/_TreeViewPrefab(Clone)/_isolationInputField").GetComponent<TMPro.TMP_InputField>().text);
			// Leaving isolation removes its button, clears the field and enables all three
			// renderers, the hidden cover's too.
			Assert.True(new[] { "Base", "Shaft", "Cover" }.All(p => Part(p).GetComponent<Renderer>().enabled));

			// the settings menu: a tab, the information panel shut and opened, back to the minimal menu
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal");
			Assert.Null(SceneRunner.Active<SettingsMenuMinimalExternalView>());
			Assert.True(ViewExternalViewer.Instance.SettingMenuIsOpen());
			Drive(run, "call SettingsMenuExternalView.ShowSubPanelPageSetting 3");
			// Sub panel 3 of the page settings shows the light tab, and the camera panel is then
			// not active.
			Assert.True(GameObject.Find(Menu + "_lightTab").activeSelf);
			Assert.Null(GameObject.Find(Menu + "_cameraPanel"));
			Drive(run, "call SettingsMenuExternalView.ShowSubPanelSettingInformation");
			Assert.Null(GameObject.Find(Menu + "_informationPanel"));
			Drive(run, "call SettingsMenuExternalView.ShowSubPanelSettingInformation", "call SettingsMenuExternalView.OnClickSwitchGlobalToMinimalPanel");
			Assert.NotNull(SceneRunner.Active<SettingsMenuMinimalExternalView>());
			Assert.False(ViewExternalViewer.Instance.SettingMenuIsOpen());
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region the web page's messages
	[Fact]
	public void TheWebPagesMessagesReachTheirListenersAndTheAnswersGoBack()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			// global information with another back end: the version is checked again, the server kind stays the configured one's
			Drive(run, "send ExternDialControler SetGlobalInformations {\"server\":{\"BackendURL\":\"http://127.0.0.1:9/\"},\"user\":{\"Langague\":\"en\"}}");
			run.Wait(1f);
			// Two matches: one from the first start and one after this message.
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(run.Output.ToString(), "Version up to date").Count);
			// The server kind stays Prod even though the message names another back end.
			Assert.Equal(EditorConfigConst.ServerType.Prod, EditorConfigConst.SERVER);

			// the screenshot request: the thumbnail goes to the server, then the page is told
			Drive(run, "send ExternDialControler TakeScreenShot");
			// The answer to the web page is logged as an ExternalCall line carrying the document
			// id.
			Assert.True(run.WaitUntil(() => run.Output.ToString().Contains("ExternalCall UnitySendScreenShotDone(\"D1000\")")));
			Assert.NotNull(Held(local, "thumbnail-download?id=D1000&filename=thumbnail.png"));

			// messages that nothing in this edition listens to
			Drive(run, "send ExternDialControler SetTextToClipboardFromWebgl hello", "send ExternDialControler SetGlobalMediaInfoUpload {\"name\":\"a.png\"}|50",
				"send ExternDialControler SetGlobalTFTInfoUploaded D1001|Pump", "send ExternDialControler CSVLoadDone", "send ExternDialControler SetPOIMedias m1");
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheMediaUploadProgressReachesTheStepsEditor()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			GlobalModelManager.Instance.SetPlayerId("101");
			ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			// The upload message is "JSON|progress": {"id":7,"name":"manual.pdf"} with 50, for the
			// media just added to the current step.
			Drive(run, "call ModelEditor.AddNewMediaToCurrentPOI", "send ExternDialControler SetGlobalMediaInfoUpload {\"id\":7,\"name\":\"manual.pdf\"}|50");
			Assert.Contains("ExternalCall UnityGlobalEditorAskForAddMedia(\"Media\")", run.Output.ToString());
			// The back-end step is found in the current sequence by the current POI's id.
			ModelBackEndStep step = GlobalModelManager.Instance.CurrentSequence.GetBackEndStepWithId(ModelEditor.Instance.Scene.CurrentPOI.m_id);
			// The number after '|' became the media's progress, 50.
			Assert.Equal(50f, step.medias.Single(m => m.name == "manual.pdf").progress);
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion

	#region errors
	[Fact]
	public void ASaveTheServerRefusesShowsTheError()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			Open(run);
			// A GET on delete removes the document on the server; the result is ignored, and the
			// save that the new page triggers then fails.
			Held(local, "delete?id=D1000");
			Drive(run, "call HeaderViewExternalViewer.OnClickSwitchMinimalToGlobal", "call UIPageManagementPanelExternalViewer.OnClickNewPageButton");
			Assert.True(run.WaitUntil(() => SceneRunner.Active<MessagePopupView>() != null));
			// The popup shows the generic error text, and the run records no exception.
			Assert.Equal("An error occurred.", Text("Canvas/_MessagePopupPrefab(Clone)/_messageText"));
			Assert.Empty(run.Exceptions);
		}
	}
	#endregion
}
