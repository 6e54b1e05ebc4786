/*
 * Each test connects a headset in DriverState, has the LocalServer grant contractUnlimited, starts
 * the Preview, fetches project GEAR01 by its publication number and opens one of its sequences. It
 * then drives the controllers with the driver lines vr for buttons, vraxis for sticks and vrpose
 * for the primary hand's position and aim. It checks the rig, the avatar's position on VRManager's
 * transform, the laser's LineRenderer, the radial menu and the sandbox modules. Menu entries are
 * given as stick directions, x to the right and y up, so (-0.7, 0.7) is up-left.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// VR in the Preview edition on a downloaded project: the rig of the headset connected before the start, its buttons
/// and sticks handed to the primary and secondary hand, the moves, the secondary hand's radial menu and the sandbox.
/// The controllers are used as the driver's `vr` and `vraxis` do.
/// </summary>
public class VRTests
{
	/// <summary>
	/// Hierarchy prefixes of the sequence list and of the VR side panel of the project page.
	/// </summary>
	const string SEQUENCES = "Canvas/_SequencesSelectionPrefab(Clone)/";
	const string SIDE_PANEL = "Canvas/_PlayersSelectionPrefab(Clone)/_SidePanelPlayerVR/";

	// the Preview started with that headset and the contract granted, the project GEAR01 downloaded and its first
	// sequence playing
	static void StartSequence(LocalServer local, SceneRunner run, string headset, int sequence = 0)
	{
		// The rig comes from the headset connected when the Preview starts; the connection does
		// not outlive Restart, as the tests connect again after one.
		DriverState.ConnectHeadset(headset);
		local.Server.Grant("contractUnlimited");
		run.Start(SceneList.Preview, 2f);
		// The publication number is entered and validated through the page's own handlers, as
		// typing it and pressing validate would.
		run.Drive("call PlayersSelectionViewPreview.OnEndEditPublicationNumber GEAR01");
		run.Drive("call PlayersSelectionViewPreview.OnValidatePublicationNumber");
		// Waits up to ten seconds, WaitUntil's default, for the loading screen to go.
		Assert.True(run.WaitUntil(() => !AbstractView.AbstractInstance.IsLoadingScreen));
		run.Wait(0.3f);
		OpenSequence(run, sequence);
	}

	static void OpenSequence(SceneRunner run, int sequence = 0)
	{
		run.Drive("call PlayerViewPreview.OnClickOnPlayer");
		// The first call names no path, the second the player under the VR side panel; both are
		// made before the sequence list is awaited.
		run.Drive("call " + SIDE_PANEL + "PlayerViewPreview.OnClickOnPlayer");
		Assert.True(run.WaitUntil(() => GameObject.Find(SEQUENCES + "Sequence0") != null && !AbstractView.AbstractInstance.IsLoadingScreen));
		// The sequence argument picks the list entry by name, so 1 calls Sequence1's handler.
		run.Drive("call " + SEQUENCES + "Sequence" + sequence + "/SequenceViewPreview.OnClickOnSequence");
		// The sequence counts as open once its model's Assembly/Cover part exists and the loading
		// screen is gone; later tests aim at that part.
		Assert.True(run.WaitUntil(() => ModelScene3D.FindSceneObject("Assembly/Cover") != null && !AbstractView.AbstractInstance.IsLoadingScreen));
		run.Wait(0.5f);
	}

	const string UI3DVR = "Canvas/_UI3DVRPrefab(Clone)/";
	const string OPTIONS = UI3DVR + "_menuAnimator/";

	// what the driver's show prints of that object
	static string Show(SceneRunner run, string path)
	{
		// The output length before the line marks where this show's print starts: with 500
		// characters already written and 40 printed by show, the substring from 500 returns just
		// those 40.
		int from = run.Output.ToString().Length;
		run.Drive("show " + path);
		return run.Output.ToString().Substring(from);
	}

	static bool IsOn(string toggle)
	{
		// Toggle names are looked up under the VR menu's animator; a missing one throws.
		return GameObject.Find(OPTIONS + toggle).GetComponent<UnityEngine.UI.Toggle>().isOn;
	}

	/// <summary>
	/// Read anew on each use, so after a Restart it returns the rig of the new start.
	/// </summary>
	static AbstractVRController Rig => VRManager.Instance.VrController;

	static UISecondaryHandMenu Menu => Object.FindObjectOfType<UISecondaryHandMenu>();

	static bool Pressed(AbstractVRController.ButtonTypes button, AbstractVRController.HandType hand)
	{
		return Rig.GetControllerButtonState(button, AbstractVRController.ButtonPressTypes.Press, hand);
	}

	// the secondary hand's stick pushed towards an entry of the radial menu, then the entry validated
	static void ChooseInMenu(SceneRunner run, float x, float y, string validate, string hand = "Left")
	{
		// The push opens the radial menu, as the Vive test shows, and 0.2 s (12 frames) pass
		// before the validate button is sent; the stick is then let go and 0.3 s stepped so the
		// menu is closed before the next step.
		run.Drive("vraxis " + hand + " " + x + " " + y);
		run.Wait(0.2f);
		run.Drive("vr " + hand + " " + validate);
		run.Wait(0.2f);
		run.Drive("vraxis " + hand + " 0 0");
		run.Wait(0.3f);
	}

	#region rigs

	[Fact]
	public void TheViveRigHandsItsTriggerToThePrimaryHandAndItsTouchpadToTheRadialMenu()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			Assert.IsType<ViveController>(Rig);
			// On the Vive rig the right controller is the primary hand and the left the secondary,
			// and the head is the main camera's object.
			Assert.Equal(HeadsetType.Vive, VRManager.Instance.CurrentHeadset);
			Assert.Equal("Controller (right)", Rig.GetPrimaryHand().name);
			Assert.Equal("Controller (left)", Rig.GetSecondaryHand().name);
			Assert.Same(Rig.Head, Camera.main.gameObject);

			run.Drive("vr Right trigger down");
			run.Wait(0.1f);
			// The right trigger counts for the primary hand only, and holding it shows that hand's
			// laser.
			Assert.True(Pressed(AbstractVRController.ButtonTypes.IndexTrigger, AbstractVRController.HandType.PrimaryHand));
			Assert.False(Pressed(AbstractVRController.ButtonTypes.IndexTrigger, AbstractVRController.HandType.SecondaryHand));
			Assert.True(Rig.GetPrimaryHand().GetComponentInChildren<LineRenderer>().enabled);
			run.Drive("vr Right trigger up");

			Assert.False(Menu.IsMenuOpen);
			// Pushing the secondary stick up is enough to open the radial menu, which hangs under
			// that hand's transform; releasing it to 0,0 closes it.
			run.Drive("vraxis Left 0 1");
			run.Wait(0.1f);
			Assert.Equal(new Vector2(0f, 1f), Rig.GetAxis(AbstractVRController.HandType.SecondaryHand));
			Assert.True(Menu.IsMenuOpen);
			Assert.Same(Rig.GetSecondaryHand().transform, Menu.transform.parent);
			run.Drive("vraxis Left 0 0");
			run.Wait(0.1f);
			Assert.False(Menu.IsMenuOpen);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheOculusRigReadsItsTouchControllersAndNoHeadsetGivesTheEmulatedRig()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Oculus");
			Assert.IsType<OculusController>(Rig);
			Assert.Equal(HeadsetType.OculusRift, VRManager.Instance.CurrentHeadset);
			Assert.Equal("controller_right", Rig.GetPrimaryHand().name);

			// On the Oculus rig the left x button is read as ButtonA of the secondary hand, and
			// the right stick gives the primary hand's axis and reports it as touched.
			run.Drive("vr Left x down");
			run.Drive("vraxis Right 0.5 0.5");
			run.Wait(0.1f);
			Assert.True(Pressed(AbstractVRController.ButtonTypes.ButtonA, AbstractVRController.HandType.SecondaryHand));
			Assert.False(Pressed(AbstractVRController.ButtonTypes.ButtonA, AbstractVRController.HandType.PrimaryHand));
			Assert.Equal(new Vector2(0.5f, 0.5f), Rig.GetAxis(AbstractVRController.HandType.PrimaryHand));
			Assert.True(Rig.IsAxisTouched(AbstractVRController.HandType.PrimaryHand));
			Assert.Empty(run.Exceptions);

			// No headset is connected before this start, so the Preview builds the emulated rig.
			run.Restart();
			run.Start(SceneList.Preview, 1f);
			Assert.IsType<EmulatorController>(Rig);
			Assert.Equal(HeadsetType.Emulated, VRManager.Instance.CurrentHeadset);
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region moves

	[Fact]
	public void TheTriggerTeleportsTheAvatarWhereTheLaserLandsOnTheFloor()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			// The landing is the laser's last point while the trigger is held 0.3 s; releasing
			// teleports, and 0.5 s later the avatar must stand there.
			Vector3 before = VRManager.Instance.transform.position;
			run.Drive("vr Right trigger down");
			run.Wait(0.3f);
			LineRenderer laser = Rig.GetPrimaryHand().GetComponentInChildren<LineRenderer>();
			Vector3 landing = laser.GetPosition(laser.positionCount - 1);
			run.Drive("vr Right trigger up");
			run.Wait(0.5f);

			Vector3 after = VRManager.Instance.transform.position;
			Assert.NotEqual(before, after);
			// Compared to three decimal places; the avatar's height must be the floor's, not the
			// landing point's.
			Assert.Equal(landing.x, after.x, 3);
			Assert.Equal(landing.z, after.z, 3);
			Assert.Equal(VRManager.Instance.YFloorPosition, after.y, 3);
			Assert.False(laser.enabled);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void FlyAndWalkMoveTheAvatarWithTheStickOfThePrimaryHand()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			// Opens the VR options, up-left, so the movement mode can be set.
			ChooseInMenu(run, -0.7f, 0.7f, "touchpad");
			run.Drive("call MenuOptionsVR.OnDisplacementFlyThroughClick true");
			Vector3 start = VRManager.Instance.transform.position;
			run.Drive("vraxis Right 0 1");
			run.Wait(0.5f);
			run.Drive("vraxis Right 0 0");
			Vector3 flown = VRManager.Instance.transform.position;
			// Stick up for half a second, 30 frames, must move the avatar forward along +z.
			Assert.True(flown.z > start.z);

			run.Drive("call MenuOptionsVR.OnDisplacementWalkThroughClick true");
			run.Wait(0.1f);
			run.Drive("vraxis Right 0 1");
			run.Wait(0.5f);
			run.Drive("vraxis Right 0 0");
			Vector3 walked = VRManager.Instance.transform.position;
			Assert.True(walked.z > flown.z);
			// Walking moves further along z but keeps the height the flight reached.
			Assert.Equal(flown.y, walked.y, 3);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void InASlideshowTheAvatarIsPutOnThePoiZoneWhenTheStepChanges()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			// A teleport first takes the avatar off the POI zone, so the later match cannot come
			// from the start position.
			run.Drive("vr Right trigger down");
			run.Wait(0.3f);
			run.Drive("vr Right trigger up");
			run.Wait(0.5f);
			Transform zone = Object.FindObjectOfType<VRZonePoi>().transform;
			Assert.NotEqual(zone.position.z, VRManager.Instance.transform.position.z, 3);

			// The slideshow button is broadcast as its click would be, and the POI index moving to
			// 1 marks the step change.
			Messenger.Broadcast("_ON_CLICK_SLIDESHOW_BUTTON_");
			Assert.True(run.WaitUntil(() => ModelPreview.Instance.Scene.GetCurrentPOIindex() == 1));
			run.Wait(0.5f);
			Assert.Equal(zone.position.x, VRManager.Instance.transform.position.x, 3);
			Assert.Equal(zone.position.z, VRManager.Instance.transform.position.z, 3);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void ATeleportOntoThePoiZoneStartsItsStep()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			Vector3 zone = Object.FindObjectOfType<VRZonePoi>().transform.position;
			Assert.False(ModelPreview.Instance.Scene.CurrentPOI.allreadyPlayAnimation);
			// The hand is held one unit above the zone and aimed straight down at it, so the laser
			// lands on the zone and LaserEnd teleports there.
			PointAt(run, zone, zone + Vector3.up);
			LaserEnd(run);
			Assert.Equal(zone.x, VRManager.Instance.transform.position.x, 3);
			Assert.Equal(zone.z, VRManager.Instance.transform.position.z, 3);
			Assert.True(ModelPreview.Instance.Scene.CurrentPOI.allreadyPlayAnimation);
			Assert.Empty(run.Exceptions);
		}
	}

	// where the primary hand's laser ends while its trigger is held
	static Vector3 LaserEnd(SceneRunner run)
	{
		// The same press, hold and release as the teleport test, so each call also teleports the
		// avatar to the returned point, which the callers check.
		run.Drive("vr Right trigger down");
		run.Wait(0.3f);
		LineRenderer laser = Rig.GetPrimaryHand().GetComponentInChildren<LineRenderer>();
		Vector3 end = laser.GetPosition(laser.positionCount - 1);
		run.Drive("vr Right trigger up");
		run.Wait(0.5f);
		return end;
	}

	[Fact]
	public void TheStraightLaserGoesThroughTheModelToTheFloorOrStopsOnItWhenItCollides()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			ChooseInMenu(run, -0.7f, 0.7f, "touchpad");
			run.Drive("call MenuOptionsVR.OnRayCastRayStraightModeChange true");
			// The secondary trigger acts as back and closes the options, as the right trigger does
			// once the hands are swapped in the options test.
			run.Drive("vr Left trigger");
			Vector3 cover = Centre("Assembly/Cover");
			PointAt(run, cover);
			Vector3 hand = Rig.GetPrimaryHand().transform.position;
			Vector3 through = LaserEnd(run);
			Assert.Equal(VRManager.Instance.YFloorPosition, through.y, 3);
			// Through the model: the end lies on the floor and farther from the hand than the
			// cover's centre, and the avatar is teleported to its x.
			Assert.True(Vector3.Distance(hand, through) > Vector3.Distance(hand, cover));
			Assert.Equal(through.x, VRManager.Instance.transform.position.x, 3);

			ChooseInMenu(run, -0.7f, 0.7f, "touchpad");
			// With collisions on, the same aim must stop on the model.
			run.Drive("call MenuOptionsVR.OnCollisionCollideChange true");
			run.Drive("vr Left trigger");
			PointAt(run, cover);
			Vector3 onModel = LaserEnd(run);
			// Stopped on the model: the end is above the floor, and the teleport still follows its
			// z.
			Assert.True(onModel.y > VRManager.Instance.YFloorPosition);
			Assert.Equal(onModel.z, VRManager.Instance.transform.position.z, 3);
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region options

	[Fact]
	public void TheVROptionsChosenInTheMenuAreStoredAndAppliedAtTheNextStart()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			Assert.Null(SceneRunner.Active<MenuOptionsVR>());
			// Options are up-left of the stick's circle
			ChooseInMenu(run, -0.7f, 0.7f, "touchpad");
			Assert.NotNull(SceneRunner.Active<MenuOptionsVR>());
			// Four options are set through the menu's handlers; the left-hand one swaps the hands
			// at once, so the left controller becomes primary.
			run.Drive("call MenuOptionsVR.OnLeftHandPrimaryChange true");
			run.Drive("call MenuOptionsVR.OnCollisionCollideChange true");
			run.Drive("call MenuOptionsVR.OnForcedTeleportationChange true");
			run.Drive("call MenuOptionsVR.OnRayCastRayStraightModeChange true");
			Assert.Equal("Controller (left)", Rig.GetPrimaryHand().name);
			// back closes the options: the menu's buttons are now those of the right hand
			run.Drive("vr Right trigger");
			run.Wait(0.2f);
			Assert.Null(SceneRunner.Active<MenuOptionsVR>());

			run.Restart();
			// The headset is connected again since Restart drops it; the four options must now
			// come from what the first start stored.
			DriverState.ConnectHeadset("Vive");
			run.Start(SceneList.Preview, 2f);
			OpenSequence(run);
			Assert.Equal("Controller (left)", Rig.GetPrimaryHand().name);
			// the menu is now on the right hand
			ChooseInMenu(run, -0.7f, 0.7f, "touchpad", "Right");
			Assert.True(IsOn("_toggleGaucher"));
			Assert.True(IsOn("_toggleCollide"));
			Assert.True(IsOn("_toggleMove"));
			Assert.True(IsOn("_toggleStraight"));
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region radial menu

	[Fact]
	public void TheRadialMenuGoesToTheNextAndPreviousStepsAndShowsTheCurrentPoi()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			Assert.Equal(0, ModelPreview.Instance.Scene.GetCurrentPOIindex());
			CurrentPOIVR poi = Object.FindObjectOfType<CurrentPOIVR>();
			Assert.True(poi.gameObject.activeInHierarchy);
			// The POI number is displayed from 1, so index 0 shows 1 and index 1 shows 2.
			Assert.Equal("1", poi.transform.Find("_nbPOI").GetComponent<TMP_Text>().text);

			// Next is on the left of the stick's circle, validated by the touchpad's click
			ChooseInMenu(run, -1f, 0f, "touchpad");
			Assert.True(run.WaitUntil(() => ModelPreview.Instance.Scene.GetCurrentPOIindex() == 1));
			run.Wait(0.3f);
			Assert.Equal("2", poi.transform.Find("_nbPOI").GetComponent<TMP_Text>().text);

			// Previous is on the right
			ChooseInMenu(run, 1f, 0f, "touchpad");
			Assert.True(run.WaitUntil(() => ModelPreview.Instance.Scene.GetCurrentPOIindex() == 0));
			run.Wait(0.3f);
			Assert.Equal("1", poi.transform.Find("_nbPOI").GetComponent<TMP_Text>().text);
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region POIs and medias

	[Fact]
	public void APoiChosenInTheListShowsItsPictureInTheMediaPanel()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive", 1);
			// the POI list (top of the stick's circle), its entry chosen as the laser's click would
			ChooseInMenu(run, 0f, 1f, "touchpad");
			// The animator's state is read from the show print: [State=on] while the list is open,
			// [State=off] once a POI is chosen.
			Assert.Contains("[State=on]", Show(run, UI3DVR + "_poiListAnimator"));
			run.Drive("call " + UI3DVR + "_listPoisContainer/_poiPrefab(Clone)/PoiElementViewPreview.OnClickPoi");
			run.Wait(0.3f);
			Assert.Contains("[State=off]", Show(run, UI3DVR + "_poiListAnimator"));
			// The secondary trigger again acts as back before the medias are opened.
			run.Drive("vr Left trigger");

			// the medias (up-right): the step's description and its picture
			ChooseInMenu(run, 0.7f, 0.7f, "touchpad");
			Assert.Contains("[State=on]", Show(run, UI3DVR + "_mediaAnimator"));
			run.Drive("call " + UI3DVR + "_listMediaContainer/Mediacover/MediaViewElement.OnClickMedia");
			RawImage picture = GameObject.Find(UI3DVR + "_mediaImageDisplay").GetComponent<RawImage>();
			// The picture loads over several frames, so the test waits for a texture on an active
			// display, then requires a real width.
			Assert.True(run.WaitUntil(() => picture.texture != null && picture.gameObject.activeInHierarchy));
			Assert.True(picture.texture.width > 0);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void APdfIsShownPageByPageAndAVideoPlaysInTheMediaPanel()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive", 1);
			string medias = System.IO.Path.Combine(Application.streamingAssetsPath, "101", "Interface", "Medias");
			// A two-page PDF, whose page tree gives Count 2, and a 16-byte clip are written among
			// the project's medias so OpenMedia finds them by name.
			System.IO.File.WriteAllText(System.IO.Path.Combine(medias, "guide.pdf"), "%PDF-1.4\n1 0 obj << /Type /Page >> endobj\n2 0 obj << /Type /Page >> endobj\n3 0 obj << /Type /Pages /Count 2 >> endobj\n%%EOF\n");
			System.IO.File.WriteAllBytes(System.IO.Path.Combine(medias, "clip.mp4"), new byte[16]);

			// the medias of a project, as their entries in the media list open them
			run.Drive("call ViewPreview.OpenMedia guide application/pdf");
			run.Wait(0.1f);
			Assert.Contains("page 1/2", Show(run, UI3DVR + "_mediaPdfDisplayPanel/_mediaPdfDisplay"));
			Assert.True(GameObject.Find(UI3DVR + "_mediaPdfNextArrow") != null);
			// GameObject.Find only finds active objects, so null means the arrow is hidden: the
			// first page shows the next arrow only.
			Assert.Null(GameObject.Find(UI3DVR + "_mediaPdfPreviousArrow"));
			// the next arrow turns the page
			run.Drive("call PDFViewer.GoToPage 1");
			run.Drive("call UI3DVR.UpdatePDFNextPrevious");
			run.Wait(0.1f);
			Assert.Contains("page 2/2", Show(run, UI3DVR + "_mediaPdfDisplayPanel/_mediaPdfDisplay"));
			Assert.Null(GameObject.Find(UI3DVR + "_mediaPdfNextArrow"));
			Assert.True(GameObject.Find(UI3DVR + "_mediaPdfPreviousArrow") != null);

			run.Drive("call ViewPreview.OpenMedia clip video/mp4");
			run.Wait(0.2f);
			Assert.Null(GameObject.Find(UI3DVR + "_mediaPdfDisplayPanel"));
			// the decoder started on the video
			Assert.Contains("START", Show(run, UI3DVR + "_mediaImageDisplay"));
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region sandbox

	// the primary (right) hand held there, or where it is, and turned towards that point, as the driver's vrpose does
	static void PointAt(SceneRunner run, Vector3 point, Vector3? from = null)
	{
		// The pose is sent as the hand's position, then yaw and pitch from LookRotation's Euler
		// angles: a point one unit along +x from the hand gives yaw 90 and pitch 0, one along +z
		// gives 0 and 0.
		Vector3 hand = from ?? Rig.GetPrimaryHand().transform.position;
		Vector3 angles = Quaternion.LookRotation(point - hand).eulerAngles;
		run.Drive("vrpose Right " + hand.x + " " + hand.y + " " + hand.z + " " + angles.y + " " + angles.x);
	}

	static Vector3 Centre(string part)
	{
		// World-space centre of the first Renderer on the part or its children, a point the laser
		// can aim at.
		return ModelScene3D.FindSceneObject(part).GetComponentInChildren<Renderer>().bounds.center;
	}

	static Vector3[] Places()
	{
		// Positions of Base, Shaft and Cover in that order, compared element by element after the
		// reset.
		return System.Array.ConvertAll(new[] { "Assembly/Base", "Assembly/Shaft", "Assembly/Cover" }, part => ModelScene3D.FindSceneObject(part).transform.position);
	}

	[Fact]
	public void TheSandboxToolsExplodeCutGrabAndResetTheAssembly()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			ChooseInMenu(run, 0.7f, -0.7f, "touchpad");
			// The sandbox mode flag is awaited, then half a second more before the positions are
			// taken.
			Assert.True(run.WaitUntil(() => AbstractControler.IsPreviewSandBoxVRMode));
			run.Wait(0.5f);
			Vector3 cover = Centre("Assembly/Cover");
			Vector3[] places = Places();

			// exploded view (top of the sandbox menu), spread by the primary hand's stick, then left by a click
			ChooseInMenu(run, 0f, 1f, "touchpad");
			Assert.True(ControlerPreview.Instance.IsExplodedViewModuleActive());
			run.Drive("vraxis Right 0 1");
			run.Wait(0.5f);
			run.Drive("vraxis Right 0 0");
			// Spreading the explosion must move the cover's centre from where it was.
			Assert.NotEqual(cover, Centre("Assembly/Cover"));
			run.Drive("vr Left touchpad");
			run.Wait(0.2f);
			Assert.False(ControlerPreview.Instance.IsExplodedViewModuleActive());

			// cross section (up-right), its axis changed to Z (top), then back to the sandbox menu (bottom)
			ChooseInMenu(run, 0.7f, 0.7f, "touchpad");
			Assert.True(ControlerPreview.Instance.IsCrossSectionModuleActive());
			// The cross section turns on the global CLIP_PLANE shader keyword.
			Assert.True(Shader.IsKeywordEnabled("CLIP_PLANE"));
			ChooseInMenu(run, 0f, 1f, "touchpad");
			Vector4 plane = Shader.GetGlobalVector("_SectionPlane");
			// The axis is read from the section plane's normal: along Z its z component is 1 or
			// -1, so the absolute value is compared.
			Assert.Equal(1f, Mathf.Abs(plane.z), 3);
			ChooseInMenu(run, 0f, -1f, "touchpad");

			// the ruler (right): two points taken with the laser's trigger, a third click lays it; then all rulers
			// removed (down-right)
			ChooseInMenu(run, 1f, 0f, "touchpad");
			Assert.True(ControlerPreview.Instance.IsRulerModuleActive());
			// Three trigger clicks: the cover's centre and the shaft's give the two points, and
			// the third, on the shaft again, lays the ruler and ends the tool.
			foreach (string part in new[] { "Assembly/Cover", "Assembly/Shaft", "Assembly/Shaft" })
			{
				PointAt(run, Centre(part));
				run.Wait(0.1f);
				run.Drive("vr Right trigger");
				run.Wait(0.2f);
			}
			Assert.False(ControlerPreview.Instance.IsRulerModuleActive());
			Assert.Single(Object.FindObjectsOfType<RulerPreview>());
			Assert.NotNull(GameObject.Find("Canvas/_Footer3DPrefab(Clone)"));
			run.Drive("vr Left touchpad");
			// Down-right in the sandbox menu is the entry that removes the rulers.
			ChooseInMenu(run, 0.7f, -0.7f, "touchpad");
			run.Wait(0.1f);
			Assert.Empty(Object.FindObjectsOfType<RulerPreview>());

			// a part chosen with the laser, grabbed with the grip and moved with the hand
			Vector3 before = ModelScene3D.FindSceneObject("Assembly/Cover").transform.position;
			PointAt(run, Centre("Assembly/Cover"));
			// The trigger selects the cover, the grip takes it, and the hand is raised one unit
			// and aimed one unit above the cover, so the held part must end one unit higher,
			// checked to two decimals.
			run.Drive("vr Right trigger");
			run.Wait(0.2f);
			run.Drive("vr Right grip down");
			run.Wait(0.1f);
			PointAt(run, Centre("Assembly/Cover") + Vector3.up, Rig.GetPrimaryHand().transform.position + Vector3.up);
			run.Wait(0.2f);
			run.Drive("vr Right grip up");
			Vector3 moved = ModelScene3D.FindSceneObject("Assembly/Cover").transform.position;
			Assert.Equal(before.y + 1f, moved.y, 2);

			// the assembly reset (down-left): the exploded and moved parts back at their places, shown
			ChooseInMenu(run, -0.7f, -0.7f, "touchpad");
			// Positions must equal exactly those taken on entering the sandbox, before the
			// explosion and the grab moved the parts.
			Assert.Equal(places, Places());
			Assert.True(ModelScene3D.FindSceneObject("Assembly/Cover").GetComponent<Renderer>().enabled);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheSandboxIsEnteredAndLeftFromTheRadialMenu()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartSequence(local, run, "Vive");
			// Sandbox is down-right of the stick's circle
			ChooseInMenu(run, 0.7f, -0.7f, "touchpad");
			Assert.True(run.WaitUntil(() => AbstractControler.IsPreviewSandBoxVRMode));

			// back to the classic menu: bottom of the sandbox menu
			ChooseInMenu(run, 0f, -1f, "touchpad");
			// Leaving the sandbox puts the Preview back in its plain preview mode.
			Assert.True(run.WaitUntil(() => AbstractControler.IsPreviewMode));
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion
}
