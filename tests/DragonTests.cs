/*
 * Drives the dragon boss fight frame by frame and checks its behaviour at each range. It covers
 * health reset on start, target lock-on and camera framing, long and close attacks, take-off when
 * a player is very close, damage and hit feedback, player death and reset, encounter tickets, the
 * display and pooled blood effects. The constructor zeroes the stored dragon health before every
 * load, so each test starts from the dragon's default health. Animator states are matched by full
 * path on layer 0. Waits use TickUntil with a tick limit, so a behaviour that never happens fails
 * the test instead of hanging it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DragonTests : EngineTest
{
	Scene scene;
	DragonController dragon;

	public DragonTests()
	{
		GM.theDragon.health = 0f;
		Load();
	}

	/// <summary>
	/// Reloads the dragon scene and ticks once so start-up logic runs; tests call it again after
	/// changing GM.theDragon.health.
	/// </summary>
	void Load()
	{
		scene = Scene.LoadDragon();
		dragon = scene.dragon;
		EngineLoop.Tick();
	}

	CharController Player(float x, float z)
	{
		return (CharController)UnityEngine.Object.Instantiate(scene.playerPrefab, new Vector3(x, 0f, z), Quaternion.identity);
	}


	bool Playing(string state) { return dragon._animator.GetCurrentAnimatorStateInfo(0).IsName(state); }

	bool Settled() { return Playing("Base Layer.Idle") || Playing("Base Layer.Back Idle"); }

	/// <summary>
	/// Searches every Transform by name, which also finds objects spawned at run time such as the
	/// slam effect.
	/// </summary>
	static bool Exists(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name); }

	[Fact]
	public void StartResetsAnUnusableHealthAndRecordsTheTail()
	{
		// A stored health of 0 is replaced by 1,000,000 on start, and 2,000,000 is replaced too. A
		// value of 500 is kept.
		Assert.Equal((1000000f, 1000000f), (GM.theDragon.health, dragon.Health));
		Assert.True(Exists("DragonCameraTarget"));
		GM.theDragon.health = 2000000f;
		Load();
		Assert.Equal(1000000f, dragon.Health);
		GM.theDragon.health = 500f;
		Load();
		Assert.Equal(500f, dragon.Health);
		dragon._animator.SetFloat(Animator.StringToHash("TailColliderSize"), 1.6f);
		Player(0f, -10f);
		EngineLoop.Tick(2);
		// An animator TailColliderSize of 1.6 gives a tail collider radius of 0.8 once a player is
		// in the fight.
		Assert.Equal(0.8f, dragon.tailColliders[0].radius, 3);
	}

	[Fact]
	public void APlayerEnteringIsLockedOnAndAttackedFromLongRange()
	{
		CharController player = Player(0f, -10f);
		player.health = 1000f;
		EngineLoop.Tick(2);
		// A second player entering later does not take the target from the first.
		Player(3f, -10f);
		EngineLoop.Tick(2);
		Assert.Same(player.transform, dragon.target);
		Transform cameraTarget = CameraManager.inst.targetTransform[0];
		Assert.Equal("DragonCameraTarget", cameraTarget.name);
		// The camera target sits one third of the way from the player to the dragon, at (dragon +
		// 2 * player) / 3.
		Assert.True((dragon.transform.position + player.transform.position * 2f) / 3f == cameraTarget.position);
		Assert.InRange(CameraManager.inst.zoom, -6f, -3f);
		Assert.True(scene.dragonDisplay._root.activeSelf);
		Assert.Equal((2, DragonController.State.AttackingLong), (MusicManager.inst.intensity, dragon.state));

		Projectile fireball = null;
		bool longBreath = false;
		// Waits up to 1500 ticks until a fireball has been seen and the long breath animation has
		// played with its particles running.
		for (int i = 0; i < 1500 && !(fireball != null && longBreath); i++)
		{
			EngineLoop.Tick();
			fireball = fireball ?? UnityEngine.Object.FindObjectsOfType<Projectile>().FirstOrDefault();
			longBreath |= Playing("Base Layer.Breathe Fire Long") && dragon.fireBreath[0].isPlaying;
		}
		Assert.True(longBreath);
		Assert.True(fireball.rigidbody.velocity.z < -10f && fireball.damage >= 50f);
		Assert.True(TickUntil(() => fireball == null, 200));
		player.health = 100f;
		// A fireball with 60 damage started at z -8 and moving at -15 reaches the player at z -10
		// within 10 ticks. It is destroyed on hit and takes health from 100 to 40.
		Projectile hit = (Projectile)UnityEngine.Object.Instantiate(dragon.fireballPrefab, new Vector3(0f, 1f, -8f), Quaternion.identity);
		hit.damage = 60f;
		hit.rigidbody.velocity = new Vector3(0f, 0f, -15f);
		EngineLoop.Tick(10);
		Assert.True(hit == null, "gone");
		Assert.Equal(40f, player.health);

		// Moving the player out to the side makes the dragon turn in the Moving state. It then
		// leaves Moving once it faces within 50 degrees of the target.
		player.transform.position = new Vector3(-9f, 0f, 0f);
		Assert.True(TickUntil(() => Playing("Base Layer.Turn90 Right") || Playing("Base Layer.Turn90 Left"), 400));
		Assert.Equal(DragonController.State.Moving, dragon.state);
		Assert.True(TickUntil(() => dragon.state != DragonController.State.Moving, 400));
		Assert.InRange(dragon.angleToTarget, 0f, 50f);
	}

	[Fact]
	public void UpCloseItBreathesAndSwipesItsTailAtAPlayerBehind()
	{
		CharController player = Player(0f, -6f);
		bool breath = false;
		// A player 6 units in front puts the dragon into close attack within 120 ticks, then a
		// breath animation within 400 ticks.
		Assert.True(TickUntil(() => dragon.state == DragonController.State.AttackingClose, 120));
		for (int i = 0; i < 400 && !breath; i++)
		{
			EngineLoop.Tick();
			breath = Playing("Base Layer.Breathe Fire") || Playing("Base Layer.Breathe Fire Pan");
		}
		Assert.True(breath);
		Assert.True(TickUntil(() => player.health < 100f, 60));
		Assert.True(TickUntil(() => Playing("Base Layer.Idle"), 120));

		// The player is moved behind the dragon, at positive z, to get a tail swipe instead of
		// breath.
		player.transform.position = new Vector3(1f, 0f, 6f);
		Assert.True(TickUntil(() => Playing("Base Layer.Tail Swipe Left") || Playing("Base Layer.Tail Swipe Right"), 600));
		Assert.True(TickUntil(() => dragon.attackingTail, 30));
		// The player is placed on the tail collider while attackingTail is set, so this contact
		// hits for at least 25.
		player.transform.position = dragon.tailColliders[0].transform.position;
		EngineLoop.Tick();
		Assert.True(player.health <= 75f);
		Vector3 cam = CameraManager.inst.actualCamera[0].localPosition;
		Assert.True(TickUntil(() => Playing("Base Layer.Tail Slam"), 60));
		Assert.True(TickUntil(() => Exists("Slam(Clone)"), 60));
		EngineLoop.Tick(2);
		// The slam clone spawning is followed by a camera shake, seen as a change in the camera's
		// local position.
		Assert.NotEqual(cam, CameraManager.inst.actualCamera[0].localPosition);
	}

	[Fact]
	public void DangerCloseItTakesOffSpinsAndPushesThenLands()
	{
		CharController player = Player(0f, -6f);
		Assert.True(TickUntil(() => dragon.state == DragonController.State.AttackingClose, 120));
		Assert.True(TickUntil(() => Playing("Base Layer.Idle"), 120));
		// At (2, 0, -1) the player is close enough for DangerClose. For the first 60 ticks the
		// dragon stays at its ground height of 1.5; after that it climbs above 2.5, flies, spins
		// and pushes the player.
		player.transform.position = new Vector3(2f, 0f, -1f);
		Assert.True(TickUntil(() => dragon.state == DragonController.State.DangerClose, 300));
		EngineLoop.Tick(60);
		Assert.Equal(1.5f, dragon.transform.position.y);
		Assert.True(TickUntil(() => dragon.transform.position.y > 2.5f, 300));
		Assert.True(Playing("Base Layer.Fly") && dragon.fireBreathExand.isPlaying);
		Assert.NotEqual(0, dragon.rotationDirection);
		Assert.True(TickUntil(() => player.GetComponent<Rigidbody>().velocity != Vector3.zero, 90));

		player.transform.position = new Vector3(0f, 0f, -20f);
		player.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// With the player pushed far away, the dragon lands back at exactly y 1.5 and returns to
		// close attack.
		Assert.True(TickUntil(() => dragon.transform.position.y == 1.5f && dragon.state == DragonController.State.AttackingClose, 600));

		player.transform.position = new Vector3(-9f, 0f, -6f);
		Assert.True(TickUntil(() => !Settled(), 600));
		EngineLoop.Tick();
		DragonController.State before = dragon.state;
		// While the dragon is not in one of the two idle states, a request for DangerClose is
		// ignored and the state stays as it was.
		dragon.SwitchState(DragonController.State.DangerClose);
		Assert.Equal(before, dragon.state);
	}

	[Fact]
	public void HitsFlashBleedPopAndLowerHealthUntilItFalls()
	{
		CharController player = Player(0f, -5f);
		EngineLoop.Tick(2);
		// One pooled blood effect is taken per hit, so the pool count is checked against this
		// starting size.
		int pooled = scene.pool.bloods.Count;
		BoxCollider sword = player.GetComponentInChildren<BoxCollider>();
		sword.transform.position = dragon.transform.position;
		sword.enabled = true;
		EngineLoop.Tick();
		// A sword hit deals 10, taking the dragon from 1,000,000 to 999,990. The skin flashes
		// white and a "10" number pops up; 30 ticks later the skin is green again.
		Assert.Equal((10f, 999990f), ((float)dragon.damageDealt, dragon.Health));
		Assert.Equal(Color.white, dragon._skinRenderer.materials[0].color);
		Assert.Equal(pooled - 1, scene.pool.bloods.Count);
		Multiplier number = UnityEngine.Object.FindObjectsOfType<Multiplier>().Single();
		Assert.Equal("10", number.label.text);
		EngineLoop.Tick(30);
		Assert.Equal(Color.green, dragon._skinRenderer.materials[0].color);

		Projectile arrow = (Projectile)UnityEngine.Object.Instantiate(scene.dragon.fireballPrefab, new Vector3(0f, 5f, -20f), Quaternion.identity);
		arrow.characterOwner = player;
		ParticleSystem sparks = Child<ParticleSystem>(arrow);
		sparks.transform.position = new Vector3(1f, 1.5f, -6f);
		sparks.emissionRate = 60f;
		sparks.Play();
		// Particle collisions from a projectile owned by the player count as hits: the first one
		// brings damageDealt to 18. No further damage lands in the next 11 ticks, and the next hit
		// lands within 3 more ticks.
		Assert.True(TickUntil(() => dragon.damageDealt > 10f, 30));
		Assert.Equal(18f, (float)dragon.damageDealt);
		EngineLoop.Tick(11);
		Assert.Equal(18f, (float)dragon.damageDealt);
		Assert.True(TickUntil(() => dragon.damageDealt > 18f, 3));
		sparks.Stop();

		dragon.Health = 5f;
		// Damage of 10 against 5 health clamps health at 0 and ends the fight with the completion
		// panel, putting the player in a menu.
		dragon.DamageUnit(10f, player);
		Assert.Equal(0f, dragon.Health);
		Assert.True(UIDragonComplete.inst.root.activeSelf && player.inMenu);
	}

	[Fact]
	public void APlayerKilledInTheFightIsDroppedAndResetTurnsTheDragonBack()
	{
		CharController player = Player(0f, -10f);
		EngineLoop.Tick(2);
		player.transform.position = new Vector3(-9f, 0f, 0f);
		Assert.True(TickUntil(() => dragon.state == DragonController.State.Moving, 400));
		// Killing the targeted player drops the target and gives the camera back to the player at
		// zoom 0. The dragon returns to long-range idle and the death panel shows.
		player.DamageCharacter(200f, null);
		Assert.Null(dragon.target);
		Assert.Same(player.transform, CameraManager.inst.targetTransform[0]);
		Assert.Equal((0f, DragonController.State.AttackingLong), (CameraManager.inst.zoom, dragon.state));
		Assert.True(Playing("Base Layer.Idle"));
		Assert.True(UIPanelPlayerDeath.inst.root.activeSelf);
		dragon.Reset();
		// After Reset and 65 ticks the dragon faces yaw 180 again and the death panel is hidden.
		EngineLoop.Tick(65);
		Assert.Equal(180f, dragon.transform.eulerAngles.y, 1);
		Assert.False(UIPanelPlayerDeath.inst.root.activeSelf);
	}

	[Fact]
	public void AnEncounterSpendsATicketAndShowsThePlayersPanels()
	{
		GM.s.dragonTickets = 2;
		GM.theCharacter.cameraID = 0;
		dragon.BeginDragonEncounter();
		Assert.Equal(1, GM.s.dragonTickets);
		Assert.True(UIPanelPlayerStatsDetails.statsPanels[0].root.activeSelf);
		Assert.Equal((true, 1), (UISecondaryAttack.inst[0].root.activeSelf, UISecondaryAttack.inst[0].mode));
		GM.s.dragonTickets = 0;
		// With no tickets the encounter only logs "no tickets", and the count does not go below 0.
		Assert.Contains("no tickets", Output(() => dragon.BeginDragonEncounter()));
		Assert.Equal(0, GM.s.dragonTickets);
	}

	[Fact]
	public void DisplayShowsDamageAndTimeSurvived()
	{
		UIDragonDisplay display = scene.dragonDisplay;
		// Times are shown as minutes and seconds, so 125 seconds becomes 02:05; 3700 seconds is
		// capped at 59:59.
		Assert.Equal(("02:05", "59:59"), (display.FormatTime(125f), display.FormatTime(3700f)));
		Assert.False(display._root.activeSelf);
		display.Toggle(true);
		dragon.damageDealt = 1234.6f;
		dragon.timeSurvived = 61f;
		EngineLoop.Tick();
		// The damage label rounds 1234.6 to 1235.
		Assert.Equal(("1235", "01:01"), (display.damageLabel.text, display.timeLabel.text));
	}

	[Fact]
	public void BloodPlaysThenParksBackInThePool()
	{
		Blood blood = PoolManager.inst.GetBlood();
		// GetBlood takes the effect out of the pool list until it finishes playing.
		Assert.DoesNotContain(blood, PoolManager.inst.bloods);
		blood.Play(1, new Vector3(2f, 1f, 3f));
		Assert.Equal(new Vector3(2f, 1f, 3f), blood.transform.position);
		Assert.True(blood.particleBits[0].isPlaying);
		EngineLoop.Tick(181);
		Assert.False(blood.particleBits[0].isPlaying);
		// After 181 ticks the effect has stopped and is parked at y 200 back in the pool. A newly
		// added PoolManager returns null from GetBlood.
		Assert.Equal(200f, blood.transform.position.y);
		Assert.Contains(blood, PoolManager.inst.bloods);
		Assert.Null(new GameObject("Empty").AddComponent<PoolManager>().GetBlood());
	}
}
