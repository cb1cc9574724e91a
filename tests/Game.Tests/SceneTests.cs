/*
 * Tests for the story page and the map scene, each driven through Host with frames, timed runs and
 * clicks, and checked through scales, animation tracks, played sounds, PlayerPrefs and Host.scene.
 * Story and Map build each manager on the main camera with the arrays its run indexes. Map writes
 * saved progress and static flags before the map starts, so the map's start-up reads them. Every
 * test inherits Scene's cleared host, and tests run one at a time, so static state set here
 * carries into later tests unless it is reset.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneTests : Scene {
	/// <summary>
	/// Builds the story page with four sounds, five animations, three parts, eight captions and one
	/// skip button; only caption 0 gets an Image. It is left enabled, so the story begins with the
	/// first Host.Run.
	/// </summary>
	static MSceneStoryPage Story() {
		MSceneStoryPage story = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneStoryPage>();
		story._finishNode = Finish();
		story._audioPlayer = story.gameObject.AddComponent<AudioSource>();
		story._sounds = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
		story._anims = Many<SkeletonAnimation>(5, "anim");
		story._cases = Many<Transform>(3, "part");
		story._UIActions = new MAction[] { Delay(1) };
		story._btns = new[] { Make<Button>("skip") };
		story._objs = Many<Transform>(8, "caption");
		story._objs[0].gameObject.AddComponent<Image>();
		return story;
	}

	/// <summary>The map with levels at path points 0, 1, 2, 4, 6, 8 (x), a move action to each
	/// point, and its board made first so the board's Start runs before the map's.</summary>
	static MSceneMap Map(int successed, int cur) {
		// These are static, so a value from an earlier test would stay; they are reset first, and
		// a test that needs other values sets them after Map returns and before the first frame.
		Info._levelCount = 0;
		MSenceManager._isUnLockLevel = false;
		// With successed 2 and cur 1 the map shows level 0 passed, level 1 current, level 2 open
		// and levels 3 to 5 locked, as F4 expects.
		PlayerPrefs.SetInt("successedLevel", successed);
		PlayerPrefs.SetInt("curLevel", cur);
		MBoard board = Board<MBoard>();
		MSceneMap map = Make<Camera>("Main Camera").gameObject.AddComponent<MSceneMap>();
		map._boards = new[] { board };
		map._finishNode = Finish();
		map._audioPlayer = map.gameObject.AddComponent<AudioSource>();
		map._audioUIPLayer = map.gameObject.AddComponent<AudioSource>();
		map._sounds = new AudioClip[3];
		map._UIActions = Enumerable.Range(0, 7).Select(i => (MAction)Delay(0.1f)).ToArray();
		map._bjActions = Enumerable.Range(0, 5).Select(i => (MAction)Delay(0.1f)).ToArray();
		map._UIBtnOut = Delay(0.1f);
		map._levelBtns = Many<Button>(6, "level");
		map._levelBtnImages = Many<Image>(6, "level image");
		map._personT = Make<Transform>("marker");
		// Move i puts the marker at x = i, so the nine moves cover every x from 0 to 8, including
		// the points between levels.
		map._personMoveAction = Enumerable.Range(0, 9).Select(i => {
			MPositionToInstantAction move = Make<MPositionToInstantAction>("move" + i);
			move._transform = map._personT;
			move._targetPosition = new Vector2(i, 0);
			return (MAction)move;
		}).ToArray();
		// Level k stands at _personPoss[k], so level 3 is at x = 4 and level 5 is at x = 8.
		map._personPoss = new[] { 0, 1, 2, 4, 6, 8 }.Select(x => new Vector2(x, 0)).ToArray();
		map._selctedBtnTex = new Sprite();
		map._unLockedBtnTex = new Sprite();
		map._successedBtnTex = new Sprite();
		map._curLevelBtnTex = new Sprite();
		map._homeBtn = Make<Button>("home");
		// Only index 7, the board's close button, and index 8 are filled; the other slots stay
		// null.
		map._btns = new Button[9];
		map._btns[7] = Make<Button>("board close");
		map._btns[8] = Make<Button>("rate");
		map._particles = new[] { Make<ParticleSystem>("stars") };
		return map;
	}

	[Fact]
	public void F3_StoryPlaysThreePartsThenGoesToMap() {
		MSceneStoryPage story = Story();
		Host.Run(2.5f);
		// At 2.5 s the first part is showing: animation 3 plays blood on track 2, caption 1 is up,
		// and sounds 3 then 0 have played.
		Assert.Equal("blood", story._anims[3].state.tracks[2].animationName);
		Assert.Equal(Vector3.one, story._objs[1].localScale);
		Assert.Equal(new[] { story._sounds[3], story._sounds[0] }, story._audioPlayer.oneShots);
		// At 20 s in total, part 0 is hidden and part 1 runs animation 1 with caption 3.
		Host.Run(17.5f);
		Assert.Equal(Vector3.zero, story._cases[0].localScale);
		Assert.Equal("animation", story._anims[1].state.tracks[0].animationName);
		Assert.Equal(Vector3.one, story._objs[3].localScale);
		// At 43 s the third part and caption 6 show and sound 2 is the latest one played; the map
		// loads only within the following 30 s.
		Host.Run(23);
		Assert.Equal(Vector3.one, story._cases[2].localScale);
		Assert.Equal(Vector3.one, story._objs[6].localScale);
		Assert.Equal(story._sounds[2], story._audioPlayer.oneShots.Last());
		Assert.Null(Host.scene);
		Host.Run(30);
		Assert.Equal("map", Host.scene);
	}

	[Fact]
	public void StorySkipJumpsToTheNextPartAndFromTheLastToMap() {
		MSceneStoryPage story = Story();
		Host.Run(2.5f);
		// A skip during part 0 jumps straight to part 1, hides caption 1 and disables the button.
		// The button must be enabled again within 1.5 s, or the next click would not count.
		Host.Click(story._btns[0]);
		Assert.Equal(Vector3.one, story._cases[1].localScale);
		Assert.Equal(Vector3.zero, story._objs[1].localScale);
		Assert.Equal("animation", story._anims[1].state.tracks[0].animationName);
		Assert.False(story._btns[0].enabled);
		Host.Run(1.5f);
		Host.Click(story._btns[0]);
		Assert.Equal(Vector3.zero, story._cases[1].localScale);
		Assert.Equal("animation", story._anims[2].state.tracks[0].animationName);
		Host.Run(1.5f);
		// Skipping from the last part reaches the map within 6.5 s, and sound 1 is never played on
		// this path.
		Host.Click(story._btns[0]);
		Host.Run(6.5f);
		Assert.Equal("map", Host.scene);
		Assert.DoesNotContain(story._sounds[1], story._audioPlayer.oneShots);
	}

	[Fact]
	public void F4_MapOpensPassedLevelsAndWalksToTheTappedOne() {
		// Level 1 is current, so the marker starts at x = 1. Tapping the open level 2 saves it as
		// curLevel at once, walks the marker there and, within 7 s, loads the scene named with the
		// 1-based number 3.
		MSceneMap map = Map(2, 1);
		Host.Run(0.1f);
		Assert.Same(map._successedBtnTex, map._levelBtnImages[0].sprite);
		Assert.Same(map._curLevelBtnTex, map._levelBtnImages[1].sprite);
		Assert.True(map._levelBtns[2].enabled);
		Assert.All(map._levelBtns.Skip(3), b => Assert.False(b.enabled));
		Assert.Equal(new Vector3(1, 0, 0), map._personT.position);
		Host.Click(map._levelBtns[2]);
		Assert.Equal(2, PlayerPrefs.GetInt("curLevel", 0));
		Host.Run(7);
		Assert.Equal(new Vector3(2, 0, 0), map._personT.position);
		Assert.Same(map._successedBtnTex, map._levelBtnImages[1].sprite);
		Assert.Same(map._selctedBtnTex, map._levelBtnImages[2].sprite);
		Assert.Equal("LevelScene_3", Host.scene);
	}

	/// <summary>
	/// Each row checks one case. A tap on level 5 walks forward to x = 8. A tap on level 1 from
	/// level 4 walks back from x = 6 to x = 1. A tap on the current level enters it without moving.
	/// A tap on locked level 3 moves nothing and loads nothing.
	/// </summary>
	[Theory]
	[InlineData(5, 1, 5, 8, "LevelScene_6")]
	[InlineData(5, 4, 1, 1, "LevelScene_2")]
	[InlineData(2, 1, 1, 1, "LevelScene_2")]
	[InlineData(2, 1, 3, 1, null)]
	public void MapTapWalksEitherWayEntersTheCurrentLevelAndIgnoresLockedOnes(int successed, int cur, int tap, int x, string scene) {
		MSceneMap map = Map(successed, cur);
		Host.Run(0.1f);
		Host.Click(map._levelBtns[tap]);
		Host.Run(7);
		Assert.Equal(new Vector3(x, 0, 0), map._personT.position);
		Assert.Equal(scene, Host.scene);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(3)]
	public void MapWalksOnAfterAPassedLevelAndOnTheThirdReturnOpensTheBoardFirst(int returns) {
		MSceneMap map = Map(2, 1);
		Info._levelCount = returns;
		// A passed level is signalled by _isUnLockLevel. On the third return (_levelCount 3) the
		// count resets to 0 and the board opens first, holding the marker at x = 1 until its close
		// button is clicked.
		MSenceManager._isUnLockLevel = true;
		Host.Run(0.5f);
		if (returns == 3) {
			Assert.Equal(0, Info._levelCount);
			Assert.Equal(new Vector3(1, 0, 0), map._personT.position);
			Host.Click(map._btns[7]);
			Host.Run(0.5f);
		}
		// In both cases the flag clears, level 1 is marked passed, the marker moves on to level 2,
		// and successedLevel 3 with curLevel 2 is saved, which opens level 3 but not level 4.
		Assert.False(MSenceManager._isUnLockLevel);
		Assert.Equal(new Vector3(2, 0, 0), map._personT.position);
		Assert.Same(map._successedBtnTex, map._levelBtnImages[1].sprite);
		Assert.Same(map._selctedBtnTex, map._levelBtnImages[2].sprite);
		Assert.Equal(3, PlayerPrefs.GetInt("successedLevel", 0));
		Assert.Equal(2, PlayerPrefs.GetInt("curLevel", 0));
		Assert.True(map._levelBtns[3].enabled);
		Assert.False(map._levelBtns[4].enabled);
	}

	[Fact]
	public void MapUnlocksEveryLevelOnRequestAndHomeGoesToHomePage() {
		MSceneMap map = Map(2, 1);
		Host.Run(0.1f);
		// The flag is raised after start-up, so the running map picks it up: every button opens,
		// level 5 shows as passed, and level 1 keeps the current-level look.
		Info._isUpdateMap = true;
		Host.Run(0.1f);
		Assert.All(map._levelBtns, b => Assert.True(b.enabled));
		Assert.Same(map._successedBtnTex, map._levelBtnImages[5].sprite);
		Assert.Same(map._curLevelBtnTex, map._levelBtnImages[1].sprite);
		Host.Click(map._homeBtn);
		Host.Run(7);
		Assert.Equal("homePage", Host.scene);
	}
}
