/*
 * Checks three things: that the route direction decides the car order, that a junction activates
 * the branch the route actually uses, and that a platform object group reports a down exit only
 * when it holds a down object. Models are built through TestData helpers. The assertions read the
 * resulting model, or the line objects the model has updated.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveDor.NextStation.Data;
using Xunit;

namespace PelveDor.NextStation.Tests
{
    /// <summary>
    /// 運行方向 (Forward / Opposite) と番線図の設備の向きのテストです。
    /// </summary>
    public class DirectionTests
    {
        [Fact]
        public void TheTrainLeadsWithTheFirstCarForwardAndTheLastCarOpposite()
        {
            // Forward lists car 1 first, and Opposite reverses the list. Head and tail stay at the
            // list's ends either way, so the head flag follows list position, not car number.
            var forward = TestData.CreateModel(TestData.CreateRoute(Direction.Forward));
            Assert.Equal(new[] { "1", "2", "3" }, forward.Train.Select(c => c.CarNumber));
            Assert.True(forward.Train.First().IsTrainHead);
            Assert.True(forward.Train.Last().IsTrainTail);

            var opposite = TestData.CreateModel(TestData.CreateRoute(Direction.Opposite));
            Assert.Equal(new[] { "3", "2", "1" }, opposite.Train.Select(c => c.CarNumber));
            Assert.True(opposite.Train.First().IsTrainHead);
            Assert.True(opposite.Train.Last().IsTrainTail);
        }

        /// <summary>
        /// 駅2 で分岐する路線: 本線 0-2、支線 2-3 (優先度が高い) と 2-4。経路は駅4 側を通る。
        /// </summary>
        private static Line CreateJunctionLine()
        {
            var line = TestData.CreateLine(5);
            line.BranchDefinitions = new List<BranchDefinition>
            {
                new BranchDefinition { UpstreamEnd = 0, DownstreamEnd = 2 },
                new BranchDefinition { UpstreamEnd = 2, DownstreamEnd = 3, Priority = 9 },
                new BranchDefinition { UpstreamEnd = 2, DownstreamEnd = 4 },
            };
            // Stations 3 and 4 are linked to definitions 1 and 2, so each branch is named by the
            // station that lies on it.
            line.Stations[3].BranchDefinitionRef = 1;
            line.Stations[4].BranchDefinitionRef = 2;
            return line;
        }

        [Fact]
        public void TheJunctionActivatesTheBranchTheRouteTakesInEitherDirection()
        {
            var forward = new ushort[] { 0, 1, 2, 4 };
            foreach (var direction in new[] { Direction.Forward, Direction.Opposite })
            {
                var route = new Route { Direction = direction };
                // The Opposite run uses the same stations reversed, 4, 2, 1, 0, so the branch
                // choice must not depend on travel order.
                foreach (var station in direction == Direction.Forward ? forward : forward.Reverse()) route.Stations.Add(TestData.Station(station));
                route.Stations[0].Stopping.TrainTypeRef = 0;
                var line = CreateJunctionLine();
                // The model is built only for its effect on the line's branch state; the model
                // itself is discarded.
                TestData.CreateModel(TestData.CreateData(route, line));

                var junction = line.Stations[2];
                // Both runs must end with the same branches active, since each iteration builds a
                // fresh line.
                Assert.True(junction.IsJunction);
                // 駅4 側の支線 (優先度の高い駅3 側ではない) と本線
                Assert.Same(line.BranchDefinitions[2], junction.DownstreamBranches.ActiveBranch);
                Assert.Same(line.BranchDefinitions[0], junction.UpstreamBranches.ActiveBranch);
            }
        }

        [Fact]
        public void APlatformObjectGroupHasADownExitOnlyWithADownObject()
        {
            // Up stairs, a plain escalator and an up elevator give no down exit, showing that a
            // direction-less escalator does not count as down.
            var group = new PlatformObjectGroup
            {
                Objects = new ObservableCollection<PlatformObject>
                {
                    new PlatformObject { Key = PlatformObjectKey.UpStairs },
                    new PlatformObject { Key = PlatformObjectKey.Escalator },
                    new PlatformObject { Key = PlatformObjectKey.UpElevator },
                },
            };
            Assert.False(group.HasDownExit);

            group.Objects.Add(new PlatformObject { Key = PlatformObjectKey.DownEscalator });
            // Adding one DownEscalator is enough to turn the down exit on.
            Assert.True(group.HasDownExit);
        }
    }
}
