/*
 * Drives NextStationModel on TestData routes and reduces each state to a short string through
 * Screen, so whole sequences of phases can be compared at once. Forward steps NextRoutine and
 * collects every screen. Several tests then step back with PrevRoutine and compare the reversed
 * list, which proves that moving back retraces the same states. The saved-file test shows the
 * default route has stations 0 to 4, with station 1 not stopping and each phase lasting 1. The
 * private Update method is invoked by reflection to stand for timer ticks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.Model;
using Xunit;

namespace PelveDor.NextStation.Tests
{
    /// <summary>
    /// 表示エンジン (NextStationModel と経路) のテストです。
    /// </summary>
    public class NextStationModelTests
    {
        /// <summary>表示されている画面を、状態・駅・次の停車駅・その停車区分・経路上の位置で表します。</summary>
        private static string Screen(NextStationModel model)
        {
            var s = model.StationInfo;
            // Gives state, station, next stop with its state, and CurrentPos. For example,
            // "Running 駅2 次:駅3(Stop) @1" means the route is still at position 1, passing station
            // 1, while the screen already names station 2. At the terminal there is no next stop,
            // so the name is empty.
            return $"{model.TrainInfo.TrainState} {s.Name.Kanji} 次:{s.NextStop?.Kanji}({s.StationStateOfNext}) @{model.Data.Route.CurrentPos}";
        }

        private static List<string> Forward(NextStationModel model, int steps)
        {
            // The starting screen is included, so a call with n steps returns n + 1 entries.
            var screens = new List<string> { Screen(model) };
            for (int i = 0; i < steps; i++)
            {
                model.NextRoutine();
                screens.Add(Screen(model));
            }
            return screens;
        }

        [Fact]
        public void ResetShowsTheOriginStoppingWithItsNextStop()
        {
            var model = TestData.CreateModel(TestData.CreateRoute());

            // The origin starts in its stopping phase, and its next stop skips station 1, which
            // does not stop.
            Assert.Equal("Stopping 駅0 次:駅2(Pass) @0", Screen(model));
            Assert.True(model.LineInfo[0].IsCurrent);
            // These flags come from Route.UpdatePositionFlags: station 0 is current and origin,
            // and station 4 is the terminal.
            Assert.True(model.LineInfo[0].IsOrigin);
            Assert.True(model.LineInfo[4].IsTerminal);
            Assert.Equal(StationState.Pass, model.LineInfo[1].StationState);
            Assert.True(model.DetailedRouteMap.First().IsStartOfDetailedRouteMap);
            Assert.Equal("駅0", model.DetailedRouteMap.First().StationName.Kanji);
        }

        [Fact]
        public void NextRunsDepartingRunningPastAPassStationArrivingAndStopping()
        {
            var model = TestData.CreateModel(TestData.CreateRoute());

            // The run goes stopping, departing, running at position 1 and again at position 2,
            // both toward station 2, then arriving and stopping. The passing station adds a
            // running phase but no arriving or stopping phase.
            Assert.Equal(new[]
            {
                "Stopping 駅0 次:駅2(Pass) @0",
                "Departing 駅0 次:駅2(Pass) @0",
                // 発車後は次の停車駅を表示し、その次の停車駅を添える
                "Running 駅2 次:駅3(Stop) @1",
                "Running 駅2 次:駅3(Stop) @2",
                "Arriving 駅2 次:駅3(Stop) @2",
                "Stopping 駅2 次:駅3(Stop) @2",
            }, Forward(model, 5));
            Assert.True(model.LineInfo[2].IsCurrent);
            // 通過した駅は路線図上の状態を失う
            Assert.Equal(StationState.Default, model.LineInfo[1].StationState);
            // Station 0, now behind the train, also drops back to Default.
            Assert.Equal(StationState.Default, model.LineInfo[0].StationState);
        }

        [Fact]
        public void PrevReturnsThroughTheSameScreens()
        {
            var model = TestData.CreateModel(TestData.CreateRoute());
            // Nine steps end stopped at station 3, so the walk back crosses station 2's phases,
            // the passing station and the origin.
            var screens = Forward(model, 9);

            var back = new List<string> { Screen(model) };
            for (int i = 0; i < 9; i++)
            {
                model.PrevRoutine();
                back.Add(Screen(model));
            }
            // Reversed so each entry lines up with the forward list.
            back.Reverse();

            Assert.Equal(screens, back);
            // Station 1 gets its Pass state back on the way back, undoing the Default it had after
            // being passed.
            Assert.Equal(StationState.Pass, model.LineInfo[1].StationState);
            // 始発駅ではそれ以上戻らない
            model.PrevRoutine();
            Assert.Equal(screens[0], Screen(model));
        }

        [Fact]
        public void APhaseWithoutDurationIsSkippedUnlessDurationsAreIgnored()
        {
            var route = TestData.CreateRoute();
            // With a zero arriving duration at station 2, the fourth step goes from running
            // straight to stopping. PrevRoutine skips that phase too and lands on running.
            route.Stations[2].Arriving.Duration = 0;
            var model = TestData.CreateModel(route);

            var screens = Forward(model, 4);
            Assert.Equal("Stopping 駅2 次:駅3(Stop) @2", screens[4]);
            model.PrevRoutine();
            Assert.Equal("Running 駅2 次:駅3(Stop) @2", Screen(model));

            // Ignoring durations makes the zero-length arriving phase reachable again.
            model.IgnoreRoutineDuration = true;
            model.NextRoutine();
            Assert.Equal("Arriving 駅2 次:駅3(Stop) @2", Screen(model));
        }

        [Fact]
        public void InitializeRefusesAStationReferenceOutsideTheLine()
        {
            var route = TestData.CreateRoute();
            // Station reference 5 lies outside the five-station line. Assert.Throws requires
            // exactly System.Exception, not a subclass, so the thrown type is pinned as well.
            route.Stations.Add(TestData.Station(5));
            var model = new NextStationModel(TestData.CreateData(route));

            var error = Assert.Throws<Exception>(() => model.Initialize());
            Assert.Contains("5未満", error.Message);
        }

        [Fact]
        public void TrainInfoIsCarriedOverAndDroppedThroughTheCache()
        {
            var route = TestData.CreateRoute();
            // 駅2 への到着直前で行先を変更する
            route.Stations[2].Arriving.DestinationRef = 1;
            var model = TestData.CreateModel(route);
            // Null parts turn into empty text, so "/" alone means neither train type nor
            // destination is set.
            Func<string> info = () => model.TrainInfo.TrainType?.Kanji + "/" + model.TrainInfo.Destination?.Kanji;

            Assert.Equal("各駅停車/駅4", info());
            model.NextRoutine(); // Departing 駅0
            model.NextRoutine(); // Running 駅1
            model.NextRoutine(); // Running 駅2
            Assert.Equal("各駅停車/駅4", info());
            model.NextRoutine(); // Arriving 駅2
            Assert.Equal("各駅停車/駅3", info());
            model.NextRoutine(); // Stopping 駅2 (変更なし: 引き継ぐ)
            Assert.Equal("各駅停車/駅3", info());
            // Two entries: the origin's definition and the change at station 2's arriving phase.
            // The stopping phase there carries the info over and adds none.
            Assert.Equal(2, route.TrainInfoCache.Count);

            model.PrevRoutine(); // Arriving 駅2
            model.PrevRoutine(); // Running 駅2
            Assert.Equal("各駅停車/駅4", info());
            // Stepping back before the change pops it, leaving only the origin's entry.
            Assert.Single(route.TrainInfoCache);

            // もう一度進んでも同じ列車情報になり、ファイルに書かれた参照は失われない
            model.NextRoutine();
            model.NextRoutine();
            Assert.Equal("各駅停車/駅3", info());
            Assert.True(route.Stations[2].Arriving.HasValueChange);
            Assert.False(route.Stations[2].Stopping.HasValueChange);

            // Reset returns to the origin's train info with one cache entry again.
            model.Reset();
            Assert.Equal("各駅停車/駅4", info());
            Assert.Single(route.TrainInfoCache);

            // 始発駅で列車情報を設定しない経路では、戻ったときにキャッシュが空になる
            route = TestData.CreateRoute();
            // With references of -1, the origin sets neither value, so it adds no cache entry, and
            // going back empties the cache.
            route.Stations[0].Stopping.TrainTypeRef = -1;
            route.Stations[0].Stopping.DestinationRef = -1;
            route.Stations[2].Arriving.DestinationRef = 1;
            model = TestData.CreateModel(route);
            Forward(model, 5); // Stopping 駅2
            Assert.Equal("/駅3", info());
            model.PrevRoutine(); // Arriving 駅2
            model.PrevRoutine(); // Running 駅2
            Assert.Equal("/", info());
            Assert.Empty(route.TrainInfoCache);
        }

        [Fact]
        public void AtTheTerminalEachAfterTerminationActionIsDone()
        {
            // Nothing: 終着駅に留まる
            var model = TestData.CreateModel(TestData.CreateRoute());
            // Twenty steps overshoot the thirteen needed to stop at station 4. The last two
            // screens being equal shows that NextRoutine stays put at the terminal.
            var screens = Forward(model, 20);
            Assert.Equal("Stopping 駅4 次:(Default) @4", screens.Last());
            Assert.Equal("Stopping 駅4 次:(Default) @4", screens[screens.Count - 2]);
            Assert.True(model.Data.Route.AtTerminal);

            // Restart: 始発駅からやり直す
            model = TestData.CreateModel(TestData.CreateRoute());
            model.AfterTermination = AfterTerminationAction.Restart;
            screens = Forward(model, 20);
            Assert.Contains("Stopping 駅4 次:(Default) @4", screens);
            // The screen right after the terminal stop is the origin's starting screen.
            Assert.Equal("Stopping 駅0 次:駅2(Pass) @0", screens[screens.IndexOf("Stopping 駅4 次:(Default) @4") + 1]);

            // CloseWindow: 実行の終了を通知する
            model = TestData.CreateModel(TestData.CreateRoute());
            model.AfterTermination = AfterTerminationAction.CloseWindow;
            int finished = 0;
            model.ExecutionFinished += (s, e) => finished++;
            // Fifteen steps go two past the terminal stop. The event fires, yet the screen stays
            // on the terminal.
            Forward(model, 15);
            Assert.Equal("Stopping 駅4 次:(Default) @4", Screen(model));
            Assert.True(finished > 0);
        }

        [Fact]
        public void ALoopRouteRunsItsLoopSectionLoopCountTimesBeforeTheTerminal()
        {
            // 駅0 → (駅1 → 駅2 → 駅3) を2周
            var route = new Route { LoopOperation = true, LoopCount = 2, LoopStartPos = 1 };
            for (ushort i = 0; i < 4; i++) route.Stations.Add(TestData.Station(i));
            route.Stations[0].Stopping.TrainTypeRef = 0;
            var model = TestData.CreateModel(route);

            var screens = new List<string> { Screen(model) };
            // AtTerminal turns true while the train is still running toward the last station, so
            // the stopping state is required too.
            while (!route.AtTerminal || model.TrainInfo.TrainState != TrainState.Stopping)
            {
                model.NextRoutine();
                screens.Add(Screen(model));
            }
            // Only stopping screens are compared, so running, arriving and departing phases are
            // ignored.
            Assert.Equal(new[]
            {
                "Stopping 駅0 次:駅1(Stop) @0",
                "Stopping 駅1 次:駅2(Stop) @1",
                "Stopping 駅2 次:駅3(Stop) @2",
                // 1周目の駅3は終着駅ではなく、次は2周目の駅1
                "Stopping 駅3 次:駅1(Stop) @3",
                "Stopping 駅1 次:駅2(Stop) @1",
                "Stopping 駅2 次:駅3(Stop) @2",
                "Stopping 駅3 次:(Default) @3",
            }, screens.Where(screen => screen.StartsWith("Stopping")));
            // CurrentLoopCount is zero-based, so 1 is the second and last pass.
            Assert.Equal(1, route.CurrentLoopCount);

            // 2周目の始まりから戻ると1周目の終わりに戻り、同じ画面をたどって始発駅に着く
            var back = new List<string> { Screen(model) };
            // One PrevRoutine for each forward step.
            for (int i = 1; i < screens.Count; i++)
            {
                model.PrevRoutine();
                back.Add(Screen(model));
            }
            back.Reverse();
            Assert.Equal(screens, back);
            // AtOrigin needs both position 0 and pass 0, so this confirms that the pass count
            // unwound too.
            Assert.True(route.AtOrigin);
        }

        [Fact]
        public void AnOmissionLeavesItsStationsOutOfTheDetailedRouteMap()
        {
            var route = TestData.CreateRoute();
            route.Stations[0].Omissions.Add(new Omission { Start = 1, End = 2 });
            var data = TestData.CreateData(route);
            // With filling switched off, the map holds exactly the remaining stations.
            data.DeviceSetting.DetailedRouteMap.FillToMaxLength = false;
            var model = TestData.CreateModel(data);

            Assert.Equal(new[] { "駅0", "駅3", "駅4" }, model.DetailedRouteMap.Select(e => e.StationName.Kanji));
            // Station 0, just before the range, carries the start marker, and station 3, just
            // after it, carries the end marker.
            Assert.True(model.DetailedRouteMap[0].IsOmissionStart);
            Assert.True(model.DetailedRouteMap[1].IsOmissionEnd);

            // 省略は、その駅に列車がいる間だけ
            model.NextRoutine();
            model.NextRoutine();
            // After two steps the train is at position 1, whose station has no omissions, so every
            // station ahead is back.
            Assert.Equal(new[] { "駅1", "駅2", "駅3", "駅4" }, model.DetailedRouteMap.Select(e => e.StationName.Kanji));
            Assert.DoesNotContain(model.DetailedRouteMap, e => e.IsOmissionStart || e.IsOmissionEnd);
        }

        [Fact]
        public void ArrivalTimesAreTheMinutesUntilEachStopAhead()
        {
            // 各表示定義 30 回 (約30秒)
            var model = TestData.CreateModel(TestData.CreateRoute(duration: 30));

            // 停車中は次の駅から数える: 駅2 = 走行30+30 + 到着30 = 90秒 → 2分
            Assert.Equal(new[] { "0", "", "2", "4", "6" }, model.LineInfo.Select(s => s.ArrivalTime));

            // Station 1 never stops, so it shows no time; the origin shows 0 because it is behind
            // the train or is the current stop.
            model.NextRoutine(); // Departing
            model.NextRoutine(); // Running 駅1
            model.NextRoutine(); // Running 駅2: 走行中は現在の駅から数える
            // While running, station 2 counts its own running and arriving phases: 30 + 30 = 60
            // seconds, 1 minute. Stations 3 and 4 follow 120 seconds apart each, giving 3 and 5.
            Assert.Equal(new[] { "0", "", "1", "3", "5" }, model.LineInfo.Select(s => s.ArrivalTime));
            Assert.True(model.DetailedRouteMap.Single(e => e.StationName.Kanji == "駅2").IsArrivalTimeEnabled);
        }

        [Fact]
        public void CarPositionsFollowTheStopPositionOffset()
        {
            var route = TestData.CreateRoute();
            route.Stations[2].StopPosOffset = -1;
            var model = TestData.CreateModel(route);
            // At the origin the offset is 0, so the cars sit at 0, 1 and 2.
            Assert.Equal(new sbyte[] { 0, 1, 2 }, model.Train.Select(c => c.CarPosition));

            model.NextRoutine();
            model.NextRoutine(); // 駅2 へ走行中
            // Running toward station 2 applies its offset of -1 to every car.
            Assert.Equal(new sbyte[] { -1, 0, 1 }, model.Train.Select(c => c.CarPosition));
            Assert.Equal(-1, model.StationInfo.StopPosOffset);
        }

        [Fact]
        public void AStationWithoutAPlatformListHasNoPlatform()
        {
            var line = TestData.CreateLine(5);
            // A null platform list gives a null Platform instead of an exception. Station 2's one
            // entry becomes the platform once the train runs toward it.
            line.Stations[0].Platforms = null;
            line.Stations[2].Platforms.Add(new PlatformInfo());
            var model = TestData.CreateModel(TestData.CreateData(TestData.CreateRoute(), line));

            Assert.Null(model.StationInfo.Platform);
            Forward(model, 2); // 駅2 へ走行中
            Assert.Same(line.Stations[2].Platforms[0], model.StationInfo.Platform);
        }

        [Fact]
        public void TheAreaRoutinesCycleOnEachTickAndTheRoutineEndsAfterItsDuration()
        {
            // A duration of 7 means seven Update calls before the phase ends. Page 1 on the left
            // area's second step is there to check that the page resets with the phase.
            var route = TestData.CreateRoute(duration: 7);
            var data = TestData.CreateData(route);
            data.RoutineDefinition.OptionalAreaRoutines[0].Steps[1].Page = 1;
            var model = TestData.CreateModel(data);
            // Update is private, so it is fetched by reflection and invoked directly to stand for
            // timer ticks.
            var update = typeof(NextStationModel).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
            // IsJapanese の変更通知は、新しい言語を読める状態で届く
            var isJapaneseNotified = new List<bool>();
            // IsJapanese is read inside the handler, which shows the new Language is already set
            // when the event fires.
            model.MainArea.PropertyChanged += (s, e) => { if (e.PropertyName == "IsJapanese") isJapaneseNotified.Add(model.MainArea.IsJapanese); };
            var languages = new List<Language> { model.MainArea.Language };
            var modes = new List<OptionalAreaMode> { model.OptionalAreaLeft.Mode };
            for (int i = 0; i < 6; i++)
            {
                update.Invoke(model, null);
                languages.Add(model.MainArea.Language);
                modes.Add(model.OptionalAreaLeft.Mode);
            }

            // The language changes every two ticks: kanji, hiragana, English, then back to kanji.
            // The left area switches to Door after three ticks and returns after six.
            Assert.Equal(new[] { Language.Kanji, Language.Kanji, Language.Hiragana, Language.Hiragana, Language.English, Language.English, Language.Kanji }, languages);
            Assert.Equal(new[] { OptionalAreaMode.DetailedRouteMap, OptionalAreaMode.DetailedRouteMap, OptionalAreaMode.DetailedRouteMap, OptionalAreaMode.Door, OptionalAreaMode.Door, OptionalAreaMode.Door, OptionalAreaMode.DetailedRouteMap }, modes);
            // Only two notifications: false on switching to English and true on returning to
            // kanji. The kanji-to-hiragana switch stays Japanese, so it sends nothing.
            Assert.Equal(new[] { false, true }, isJapaneseNotified);
            Assert.Equal(TrainState.Stopping, model.TrainInfo.TrainState);

            // 実行時間 7 回を過ぎると次の表示定義 (発車直後) に移る
            update.Invoke(model, null);
            // The seventh Update ends the stopping phase whose duration is 7.
            Assert.Equal(TrainState.Departing, model.TrainInfo.TrainState);

            // 表示定義が替わると、副表示エリアは最初のステップのモードとページに戻る
            for (int i = 0; i < 3; i++) update.Invoke(model, null);
            // Three ticks into departing, the left area is on its second step, showing Door with
            // the page 1 set above.
            Assert.Equal(OptionalAreaMode.Door, model.OptionalAreaLeft.Mode);
            Assert.Equal(1, model.OptionalAreaLeft.Page);
            model.NextRoutine();
            // Moving to the running phase restarts the area at its first step.
            Assert.Equal(OptionalAreaMode.DetailedRouteMap, model.OptionalAreaLeft.Mode);
            Assert.Equal(0, model.OptionalAreaLeft.Page);
        }

        [Fact]
        public void ASavedTrainSettingIsReadBackByTheSerializer()
        {
            // The route mixes an opposite direction, a door side, a negative offset, a destination
            // change and an omission, so each kind of stored attribute goes through a save and a
            // read.
            var route = TestData.CreateRoute(Direction.Opposite);
            route.Stations[2].Door = Side.Right;
            route.Stations[2].StopPosOffset = -2;
            route.Stations[2].Arriving.DestinationRef = 1;
            route.Stations[0].Omissions.Add(new Omission { Start = 1, End = 2 });
            var data = new ExecutionData { Title = "保存", Route = route };
            data.FileInfo.DeviceSettingFile = "DeviceSettings/Device.xml";
            // A temporary file is the target; the finally block deletes it even if an assertion
            // fails.
            data.FileInfo.TrainSettingFile = Path.GetTempFileName();
            try
            {
                data.Save();
                ExecutionData read;
                // The file is read back with UTF-8 without a byte-order mark and a plain
                // XmlSerializer.
                using (var reader = new StreamReader(data.FileInfo.TrainSettingFile, new UTF8Encoding(false)))
                {
                    read = (ExecutionData)new XmlSerializer(typeof(ExecutionData)).Deserialize(reader);
                }

                Assert.Equal("保存", read.Title);
                Assert.Equal("DeviceSettings/Device.xml", read.FileInfo.DeviceSettingFile);
                Assert.Equal(Direction.Opposite, read.Route.Direction);
                Assert.Equal(new ushort[] { 0, 1, 2, 3, 4 }, read.Route.Stations.Select(e => e.Ref));
                Assert.Equal(new[] { true, false, true, true, true }, read.Route.Stations.Select(e => e.Stop));
                var station = read.Route.Stations[2];
                Assert.Equal(Side.Right, station.Door);
                Assert.Equal(-2, station.StopPosOffset);
                Assert.Equal(1, station.Arriving.DestinationRef);
                // The never-set train type reads back as -1, beside the destination set to 1.
                Assert.Equal(-1, station.Arriving.TrainTypeRef);
                Assert.Equal(1, station.Running.Duration);
                Assert.Equal(0, read.Route.Stations[0].Stopping.TrainTypeRef);
                Assert.Equal(2, read.Route.Stations[0].Omissions.Single().End);
            }
            finally
            {
                File.Delete(data.FileInfo.TrainSettingFile);
            }
        }
    }
}
