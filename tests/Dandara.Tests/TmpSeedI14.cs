using Xunit;
namespace Dandara.Tests
{
    public class TmpSeedI14
    {
        [Theory]
        [InlineData("A1_GeneralFightsInPhasesAndItsDeathUnlocksTheStory")]
        [InlineData("A2_JumperEnemyAimsAtThePlayerAndJumpsToHerSurface")]
        [InlineData("A3_WalkerPatrolsBackAndForthAndWispsCreateWalkers")]
        [InlineData("A5_FloatersFollowTurnRamAndAttackThePlayer")]
        [InlineData("A9_KeepAroundRadiusCallsItsAttackWhichCreatesWalkersAndHandsBack")]
        [InlineData("EnemiesWithoutReachOrTargetStayPut")]
        public void Seeds(string name)
        {
            var fails = new System.Collections.Generic.List<string>();
            for (int seed = 1; seed <= 25; seed++)
            {
                var t = new EnemyTests();
                UnityEngine.Random.InitState(seed);
                try { typeof(EnemyTests).GetMethod(name).Invoke(t, null); }
                catch (System.Exception e) { fails.Add(seed + ": " + (e.InnerException ?? e).Message.Split('\n')[0]); }
                finally { t.Dispose(); }
            }
            Assert.Empty(fails);
        }
    }
}
