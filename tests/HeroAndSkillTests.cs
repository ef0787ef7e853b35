/*
 * Checks SkillManager's queue of matched types, where a type repeated in a row shows that skill's
 * effect, and HeroVO's stats, which grow with level from the given factors.
 */
using System.Threading;
using UnityEngine;
using Xunit;

public class HeroAndSkillTests : GameTest
{
	[Fact]
	public void TwoEqualTypesInARowInvokeThatSkillsEffect()
	{
		Frames(1);
		SkillManager skills = SkillManager.GetInstance();
		skills.InitSkill();
		skills.AddType(3);
		Assert.Equal(0, skills.transform.childCount);
		// A single 3 adds no child. A second 3 in a row adds the "Wood(Clone)" effect, and the
		// repeat count becomes 2.
		skills.AddType(3);
		Assert.NotNull(skills.transform.FindChild("Wood(Clone)"));
		Assert.Equal(2, skills.GetRepeatCount());
		skills.AddType(5);
		Assert.Equal(1, skills.GetRepeatCount());
		Assert.Contains("SkillManager queue: 3 3 5", log.ToString());

		// An immediate second 5 is refused. After a 110 ms sleep, a different type is refused as
		// well, and exactly one effect child is left.
		Assert.True(skills.AddTypeEx(5));
		Assert.False(skills.AddTypeEx(5));
		Assert.Equal(2, skills.GetRepeatCount());
		Thread.Sleep(110);
		Assert.False(skills.AddTypeEx(1));
		Assert.Equal(1, skills.transform.childCount);
	}

	[Fact]
	public void HeroStatsGrowFromTheirFactorLevel()
	{
		HeroVO hero = new HeroVO {
			LifeBase = 100, LifeFactor = 10, LifeFactorLevel = 2,
			AttackRangeMin = 5, AttackRangeMax = 8, AttackFactor = 2, AttackFactorLevel = 1,
			CritRate = 0.1f, CritFactor = 0.05f, CritFactorLevel = 2,
			DodgeRate = 0.2f, DodgeFactor = 0.1f, DodgeFactorLevel = 1,
			ProtectionPercent = 0.1f, ProtectionFactor = 0.02f, ProtectionFactorLevel = 3
		};
		// Each level adds LifeFactor 10: level 1 gives 150 and level 4 gives 180.
		Assert.Equal(150, hero.GetLifeCount(1));
		Assert.Equal(180, hero.GetLifeCount(4));
		Assert.Equal((5, 8), (hero.GetAttackMin(0), hero.GetAttackMax(0)));
		Assert.Equal((9, 12), (hero.GetAttackMin(3), hero.GetAttackMax(3)));
		Assert.InRange(hero.GetAttackDamage(3), 9, 12);
		// These pairs fix the growth: crit rises 0.1 from level 2 to 4, dodge 0.2 from level 1 to
		// 3, and protection 0.04 from level 2 to 5.
		Assert.Equal(0.1f, hero.GetCriticalRate(2));
		Assert.Equal(0.2f, hero.GetCriticalRate(4), 4);
		Assert.Equal(1f, hero.GetCriticalAmt(4));
		Assert.Equal(0.2f, hero.GetDodgeAmt(1));
		Assert.Equal(0.4f, hero.GetDodgeAmt(3), 4);
		Assert.Equal(0.1f, hero.GetProtectionAmt(2));
		Assert.Equal(0.14f, hero.GetProtectionAmt(5), 4);
		// A DodgeRate of 1 makes the dodge certain, so the random roll cannot fail the test.
		hero.DodgeRate = 1;
		Assert.True(hero.Dodge(1));
	}
}
