/*
 * Drives a train's next-station display. A threading timer ticks about every 992 ms and posts
 * Update to the WPF dispatcher; Update refreshes the clock text, runs the step timers of the main
 * area and of the left and right optional areas, and calls NextRoutine once the current display
 * definition's duration runs out. NextRoutine and PrevRoutine move the train through the Running,
 * Arriving, Stopping and Departing states via NextTrainState and PrevTrainState, skipping states
 * whose definition fails the duration test and moving along Route when the train changes station.
 * Each accepted change rebuilds the detailed route map, swaps or extends the display definition
 * and updates train info through a stack kept on Route. Initialize must run before Reset, and
 * Reset is the only code here that sets CanExecute to true, so nothing executes until both have
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Threading;

using System.Threading;

using System.Collections.ObjectModel;

using PelveDor.NextStation.Data;
using PelveDor.NextStation.Utilities;

namespace PelveDor.NextStation.Model
{
    #region モデル
    #region ネクスト表示のモデル
    /// <summary>
    /// ネクスト表示のモデルです。
    /// </summary>
    public class NextStationModel : ModelBase
    {
        #region プライベート変数
        /// <summary>
        /// ネクスト表示の更新に用いるタイマー
        /// </summary>
        Timer Timer;

        /// <summary>
        /// 現在の表示定義情報
        /// </summary>
        RoutineInfo CurrentRoutineInfo;

        /// <summary>
        /// 現在の表示定義の実行時間
        /// </summary>
        int RoutineDuration;

        /// <summary>
        /// 現在の表示定義の経過時間
        /// </summary>
        int elapsedTimeOfCurrentRoutine;

        /// <summary>
        /// 主表示エリア表示定義
        /// </summary>
        Routine MainAreaRoutine;

        /// <summary>
        /// 副表示エリア表示定義
        /// </summary>
        OptionalAreaRoutine OptionalAreaRoutine;

        /// <summary>
        /// Holds one DetailedRouteMapElement per LineInfo station, indexed by station Ref and built
        /// by InitializeDetailedRouteMap; every list assigned to DetailedRouteMap is made of
        /// elements taken from here, so flags set on them persist until cleared.
        /// </summary>
        DetailedRouteMapManager detailedRouteMapManager;

        /// <summary>
        /// 列車が終端まで到達したかどうか
        /// </summary>
        bool IsFinished;

        /// <summary>
        /// 列車の駅間を移動可能かどうか
        /// </summary>
        bool CanExecute;

        /// <summary>
        /// 初期化処理が完了しているかどうか
        /// </summary>
        bool IsInitialized;

        /// <summary>
        /// 実行データ
        /// </summary>
        internal ExecutionData Data;

        /// <summary>
        /// 途中での実行を終了したときに呼び出されるハンドラ
        /// </summary>
        internal EventHandler ExecutionFinished;

        /// <summary>
        /// 列車の状態が変化中であるかどうか
        /// </summary>
        internal bool IsTrainStateChanging;

        /// <summary>
        /// Wraps Update so that TimerCallBack can hand it to Dispatcher.BeginInvoke.
        /// </summary>
        delegate void UpdateDelegate();
        #endregion

        #region プライベートプロパティ
        /// <summary>
        /// Backing fields for StationInfo, IsRunning, IgnoreRoutineDuration and DetailedRouteMap;
        /// each setter raises PropertyChanged only when the value, or for the reference types the
        /// reference, differs.
        /// </summary>
        RuntimeStationInfo stationInfo;
        bool isRunning;
        bool ignoreRoutineDuration;
        List<DetailedRouteMapElement> detailedRouteMap;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// ネクスト表示のモデルのインスタンスを初期化します。
        /// </summary>
        /// <param name="data">実行データ</param>
        public NextStationModel(ExecutionData data)
        {
            // 値の初期化
            Data = data;

            // These are placeholders so the properties are non-null before Reset; UpdateRoutine
            // later replaces MainAreaRoutine and the optional routine's Left and Right with
            // entries from Data.RoutineDefinition.
            Time = new Time();
            MainArea = new DisplayInfo();
            OptionalAreaLeft = new OptionalAreaDisplayInfo();
            OptionalAreaRight = new OptionalAreaDisplayInfo();
            MainAreaRoutine = new Routine();
            OptionalAreaRoutine = new OptionalAreaRoutine();
            detailedRouteMapManager = new DetailedRouteMapManager();

            // The timer is created disabled: a due time of Timeout.Infinite means no tick occurs
            // until Start or a routine method calls Change. Every Change call in this class uses
            // 992 ms as the period.
            Timer = new Timer(TimerCallBack, null, Timeout.Infinite, 992);
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 定期的に実行されるコールバックです。
        /// </summary>
        /// <param name="value"></param>
        private void TimerCallBack(object value)
        {
            // The timer fires on a thread-pool thread, so Update is marshalled to the UI
            // dispatcher at Send priority. When Application.Current is null, the tick is dropped.
            if (Application.Current != null) Application.Current.Dispatcher.BeginInvoke(new UpdateDelegate(Update), DispatcherPriority.Send);
        }

        /// <summary>
        /// プロパティ値を更新します。
        /// </summary>
        private void Update()
        {
            // 時間情報
            var time = DateTime.Now;
            // Hour is not padded, so 9 o'clock gives "9", while the "mm" format always gives two
            // digits, such as "05".
            Time.Hour = time.Hour.ToString();
            Time.Minute = time.ToString("mm");

            // 表示情報
            if (ElapsedTimeOfCurrentRoutine < RoutineDuration - 1 || IgnoreRoutineDuration)
            {
                // 表示定義の実行
                ElapsedTimeOfCurrentRoutine++;

                // The surrounding check lets a definition with Duration 3 run for three ticks:
                // elapsed goes 0 to 1, then 1 to 2, and on the third tick 2 is not below 2, so
                // NextRoutine is called. With IgnoreRoutineDuration set, the count just keeps
                // growing and only PrevRoutine or NextRoutine change definitions. Each area step
                // is timed the same way against its own Duration.
                if (MainAreaRoutine.ElapsedTime < MainAreaRoutine.Current.Duration - 1)
                {
                    // 表示情報の更新
                    MainAreaRoutine.ElapsedTime++;
                }
                else
                {
                    // 時間のリセット
                    MainAreaRoutine.ElapsedTime = 0;

                    // 表示ステップを遷移
                    MainAreaRoutine.NextStep();

                    // 表示情報の更新
                    MainArea.Language = MainAreaRoutine.Current.Language;
                }

                // The left and right optional areas keep separate step timers, so their modes and
                // pages can switch on different ticks from the main area; Mode, Page and Language
                // are copied only when a step changes.
                if (OptionalAreaRoutine.Left.ElapsedTime < OptionalAreaRoutine.Left.Current.Duration - 1)
                {
                    // 時間の更新
                    OptionalAreaRoutine.Left.ElapsedTime++;
                }
                else
                {
                    // 時間のリセット
                    OptionalAreaRoutine.Left.ElapsedTime = 0;

                    // ステップを遷移
                    OptionalAreaRoutine.Left.NextStep();

                    // 表示情報の更新
                    OptionalAreaLeft.Mode = OptionalAreaRoutine.Left.Current.Mode;
                    OptionalAreaLeft.Page = OptionalAreaRoutine.Left.Current.Page;
                    OptionalAreaLeft.Language = OptionalAreaRoutine.Left.Current.Language;
                }

                // A step with Duration 0 or 1 fails this test on every tick, so its area moves to
                // the next step on each tick.
                if (OptionalAreaRoutine.Right.ElapsedTime < OptionalAreaRoutine.Right.Current.Duration - 1)
                {
                    // 時間の更新
                    OptionalAreaRoutine.Right.ElapsedTime++;
                }
                else
                {
                    // 時間のリセット
                    OptionalAreaRoutine.Right.ElapsedTime = 0;

                    // ステップを遷移
                    OptionalAreaRoutine.Right.NextStep();

                    // 表示情報の更新
                    OptionalAreaRight.Mode = OptionalAreaRoutine.Right.Current.Mode;
                    OptionalAreaRight.Page = OptionalAreaRoutine.Right.Current.Page;
                    OptionalAreaRight.Language = OptionalAreaRoutine.Right.Current.Language;
                }
            }
            else
            {
                // 次の定義まで移る
                NextRoutine();
            }
        }

        /// <summary>
        /// 路線情報の次の駅情報を適用します。
        /// </summary>
        private void ApplyRouteInfo()
        {
            // Links each line station, by index, to the first element ahead on the route that
            // references it, or to null when the station is no longer ahead. On a looped route one
            // station can be referenced more than once, and only the first reference ahead counts.
            for (int i = 0; i < LineInfo.Count; i++)
            {
                LineInfo[i].RouteInfo = Route.StationsAhead.FirstOrDefault(r => r.Ref == i);
            }
        }

        /// <summary>
        /// Gives every station reference of every route map display definition its LineInfo entry,
        /// a name with its RouteMap alias, a line colour index, the definition's arrival time limit
        /// and a StationId. It then marks the first and last reference of each block.
        /// </summary>
        private void InitializeRouteMapDisplayDefs()
        {
            int id = 0;
            foreach (var def in RouteMapDisplayDefs)
            {
                foreach (var block in def.Blocks)
                {
                    // An empty block is rejected, because First and Last at the end of the block
                    // loop would otherwise throw.
                    if (block.Stations.Count == 0) throw new Exception("路線図表示定義の各ブロックには1以上の駅参照情報が必要です。");
                    foreach (var station in block.Stations)
                    {
                        // A reference past the end of LineInfo stops this block's loop, leaving it
                        // and the references after it unlinked; the block's start and end flags
                        // are still set below.
                        if (station.Ref >= LineInfo.Count) break;

                        // station.StationInfoへの参照を作成

                        station.StationInfo = LineInfo[station.Ref];
                        station.StationName = MultiLanguageText.Copy(station.StationInfo);
                        station.LineColorIndex = Data.DeviceSetting.ColorDefinition.LineColorDefinition.GetColorIndex(station.StationInfo.BranchDefinitionRef);
                        // id runs across every definition and block, so with two blocks of three
                        // stations each, the second block's ids are 3, 4 and 5.
                        station.StationId = id++;
                        station.MaxArrivalTimeToDisplay = def.MaxArrivalTimeToDisplay;

                        // エイリアス処理
                        foreach (var additionalInfo in Data.DeviceSetting.AdditionalStationInfos)
                        {
                            if (additionalInfo.Ref == station.Ref)
                            {
                                // Every additional info whose Ref matches applies its first alias
                                // aimed at RouteMap mode; aliases for other modes are ignored
                                // here.
                                station.StationName.ApplyAlias(additionalInfo.Aliases.FirstOrDefault(n => n.TargetMode == OptionalAreaMode.RouteMap));
                            }
                        }
                    }

                    // 路線図表示時の始終端フラグ情報を追加
                    block.Stations.First().IsRouteMapBlockStart = true;
                    block.Stations.Last().IsRouteMapBlockEnd = true;
                }
            }
        }

        /// <summary>
        /// Builds the detailed map's per-station elements, then walks the route from Route.Origin
        /// through the stations ahead and records on each junction which branch the route uses. The
        /// first element of StationsAhead is skipped because the walk already starts from the
        /// origin.
        /// </summary>
        private void InitializeDetailedRouteMap()
        {
            // LineInfoからDetailedRouteMapManager.LineInfoを作る
            detailedRouteMapManager.LineInfo = LineInfo.Select(s => new DetailedRouteMapElement() { StationInfo = s, StationName = MultiLanguageText.Copy(s), LineColorIndex = Data.DeviceSetting.ColorDefinition.LineColorDefinition.GetColorIndex(s.BranchDefinitionRef) }).ToList();

            // エイリアス処理をする
            foreach (var additionalInfo in Data.DeviceSetting.AdditionalStationInfos)
            {
                // additionalInfo.Ref indexes the list directly, so a Ref outside LineInfo throws
                // ArgumentOutOfRangeException. Only the first alias aimed at DetailedRouteMap mode
                // is used.
                detailedRouteMapManager.LineInfo[additionalInfo.Ref].StationName.ApplyAlias(additionalInfo.Aliases.FirstOrDefault(n => n.TargetMode == OptionalAreaMode.DetailedRouteMap));
            }

            // ブランチをセットする（先頭駅）
            RouteMapElement lastStation = detailedRouteMapManager.LineInfo[Route.Origin.Ref];

            // ブランチをセットする（続駅）
            foreach (var nextStation in Route.StationsAhead.Skip(1).Select(e => detailedRouteMapManager.LineInfo[e.Ref]))
            {
                // jointのブランチ更新
                if (lastStation.IsJunction)
                {
                    // Going forward (station list order), the train leaves a junction on its
                    // downstream side and enters the next junction on its upstream side. Opposite
                    // mirrors this. Each junction records which branch the route uses on that side.
                    if (Route.Direction == Direction.Forward)
                    {
                        lastStation.DownstreamBranches.SetActiveBranch(nextStation.StationInfo.BranchDefinitionRef);
                    }
                    else
                    {
                        lastStation.UpstreamBranches.SetActiveBranch(nextStation.StationInfo.BranchDefinitionRef);
                    }
                }
                // The entering side of nextStation is set from the branch of the station just
                // left, in the same way that lastStation's leaving side was set from nextStation's
                // branch.
                if (nextStation.IsJunction)
                {
                    if (Route.Direction == Direction.Forward)
                    {
                        nextStation.UpstreamBranches.SetActiveBranch(lastStation.StationInfo.BranchDefinitionRef);
                    }
                    else
                    {
                        nextStation.DownstreamBranches.SetActiveBranch(lastStation.StationInfo.BranchDefinitionRef);
                    }
                }

                // 前駅を更新
                lastStation = nextStation;
            }
        }

        /// <summary>
        /// 列車を次の駅に進めます。
        /// </summary>
        private void MoveToNextStation()
        {
            // At the terminal there is nowhere to move, so Route and the station info stay
            // unchanged.
            if (Route.Current.IsTerminal) return;

            var prev = Route.Current;
            // The loop position is captured before moving, so the check below can tell whether
            // this step crossed from the section before the loop into the loop itself.
            bool _atBeforeLoopSection = Route.AtBeforeLoopSection;

            // Leaving a stop switches the shown station to the next stop, so StationInfo names the
            // upcoming stop for the whole run there; leaving a passing station keeps the shown
            // station as it is.
            if (Route.Current.Stop)
            {
                // 次の停車駅を現在の駅情報として設定
                var nextStop = Route.NextStop;

                SetCurrentStationInfo(nextStop);

                if (!nextStop.IsTerminal)
                {
                    // Route has not moved yet, so AfterNextStop and StopAfterNextStop are read
                    // relative to the station being left, which means they describe what follows
                    // the new shown stop.
                    StationInfo.StationStateOfNext = Route.AfterNextStop.Stop ? StationState.Stop : StationState.Pass;
                    StationInfo.NextStop = LineInfo[Route.StopAfterNextStop.Ref];
                }
            }

            // 駅を進めておく
            Route.MoveToNext();

            if (Route.LoopOperation && Route.IsValidLoopSetting)
            {
                // Arrival times and RouteInfo links are recomputed on entering the loop, or once
                // CurrentLoopCount reaches LoopCount - 2; with LoopCount 5, that is whenever
                // CurrentLoopCount is 3 or more.
                if ((_atBeforeLoopSection && Route.AtLoopSection) || Route.CurrentLoopCount >= Route.LoopCount - 2)
                {
                    // 折り返し停車駅次の停車駅情報を更新
                    Route.UpdateArrivalTime(false);
                    ApplyRouteInfo();
                }
            }

            // A station that is still ahead, as can happen on a loop, keeps its state; only
            // stations left behind for good are reset to Default.
            if (!Route.StationsAhead.Any(r => r.Ref == prev.Ref))
            {
                // 路線入力情報を更新
                LineInfo[prev.Ref].StationState = StationState.Default;
            }
        }

        /// <summary>
        /// 列車を前の駅に戻します。
        /// </summary>
        private void MoveToPrevStation()
        {
            // At the origin nothing moves back.
            if (Route.Current.IsOrigin) return;

            // 折り返し計算用に保持しておく
            bool _atLoopSection = Route.AtLoopSection;

            // 駅を戻しておく
            Route.MoveToPrev();

            // Mirrors the forward check: crossing back out of the loop, or being in the late loop
            // counts, recomputes arrival times. It passes Route.Current.Stop where forward moves
            // pass false.
            if (Route.LoopOperation && Route.IsValidLoopSetting)
            {
                if ((_atLoopSection && Route.AtBeforeLoopSection) || Route.CurrentLoopCount >= Route.LoopCount - 2)
                {
                    // 折り返し停車駅次の停車駅情報を更新
                    Route.UpdateArrivalTime(Route.Current.Stop);
                    ApplyRouteInfo();
                }
            }

            // Only returning onto a stop changes StationInfo. It then shows that stop itself
            // together with its following station and next stop, which is what was shown while the
            // train was departing it going forward.
            if (Route.Current.Stop)
            {
                SetCurrentStationInfo(Route.Current);
                StationInfo.StationStateOfNext = Route.Next.Stop ? StationState.Stop : StationState.Pass;
                StationInfo.NextStop = LineInfo[Route.NextStop.Ref];
            }

            // 路線情報を更新
            LineInfo[Route.Current.Ref].InitializeStationState();
        }

        /// <summary>
        /// DetailedRouteMapを更新する
        /// </summary>
        /// <param name="updateArrivalTime">到着時刻を更新するかどうか</param>
        /// <param name="accumulateArrivalTimeFromNext">次駅から到着時刻を加算するかどうか</param>
        /// <param name="startFromPrev">前駅から経路案内を開始する</param>
        private void UpdateDetailedRouteMap(bool updateArrivalTime, bool accumulateArrivalTimeFromNext, bool startFromPrev)
        {
            // When asked, arrival times are refreshed first, so the map below is built from the
            // updated route.
            if (updateArrivalTime)
            {
                // 駅の到着時刻
                Route.UpdateArrivalTime(accumulateArrivalTimeFromNext);
            }

            // Elements are shared with detailedRouteMapManager and may appear in the new map as
            // well, so the old start and end flags are cleared before new ones are set.
            if (DetailedRouteMap != null && DetailedRouteMap.Count > 0)
            {
                // 詳細路線図の始終端フラグを解除
                DetailedRouteMap.First().IsStartOfDetailedRouteMap = false;
                DetailedRouteMap.Last().IsEndOfDetailedRouteMap = false;
            }

            List<DetailedRouteMapElement> newMap;

            // The source is the route ahead with omissions applied; each train state passes its
            // own startFromPrev from the device setting.
            IEnumerable<RouteElement> newMapSource = Route.GetOmissionsAppliedStationsAhead(startFromPrev);

            // When there are too many stations, only the first MaxLength of the source are kept.
            if (newMapSource.Count() > Data.DeviceSetting.DetailedRouteMap.MaxLength)
            {
                newMap = newMapSource.Take(Data.DeviceSetting.DetailedRouteMap.MaxLength).Select(r => detailedRouteMapManager.LineInfo[r.Ref]).ToList();
            }
            else
            {
                if (Data.DeviceSetting.DetailedRouteMap.FillToMaxLength)
                {
                    // When the source fits, FillToMaxLength pads the map with stations already
                    // passed: the whole route if it fits, otherwise the last stations behind plus
                    // all those ahead. With MaxLength 8, 5 ahead and 10 behind, Skip drops 10 - (8
                    // - 5) = 7 and keeps the last 3 behind, giving 8. This branch uses
                    // Route.StationsAhead, not the omission-applied source.
                    if (Route.Stations.Count <= Data.DeviceSetting.DetailedRouteMap.MaxLength)
                    {
                        newMap = Route.Stations.Select(r => detailedRouteMapManager.LineInfo[r.Ref]).ToList();
                    }
                    else
                    {
                        newMap = Route.StationsBehind.Skip(Route.StationsBehind.Count - (Data.DeviceSetting.DetailedRouteMap.MaxLength - Route.StationsAhead.Count)).Concat(Route.StationsAhead).Select(r => detailedRouteMapManager.LineInfo[r.Ref]).ToList();
                    }
                }
                else
                {
                    newMap = newMapSource.Select(r => detailedRouteMapManager.LineInfo[r.Ref]).ToList();
                }
            }

            // An empty map throws here, since index 0 does not exist.
            newMap[0].IsStartOfDetailedRouteMap = true;
            newMap[newMap.Count - 1].IsEndOfDetailedRouteMap = true;

            // A new list is assigned on every rebuild, so DetailedRouteMap raises PropertyChanged
            // each time.
            DetailedRouteMap = newMap;
        }

        #region 表示定義の更新関係
        /// <summary>
        /// 現在の表示定義を変更します。
        /// </summary>
        /// <param name="nextRoutine">次の表示定義</param>
        /// <param name="keepElapsedTime">現在の表示定義の経過時間を引き継ぐかどうか</param>
        private void UpdateRoutine(RoutineInfo nextRoutine, bool keepElapsedTime)
        {
            // The same definition supplies both the duration and the area routines.
            UpdateRoutine(nextRoutine, nextRoutine, keepElapsedTime);
        }

        /// <summary>
        /// 現在の表示定義を変更します。
        /// </summary>
        /// <param name="nextRoutine">次の表示定義</param>
        /// <param name="nextStopRoutine">次の停車駅の表示定義</param>
        /// <param name="keepElapsedTime">現在の表示定義の経過時間を引き継ぐかどうか</param>
        private void UpdateRoutine(RoutineInfo nextRoutine, RoutineInfo nextStopRoutine, bool keepElapsedTime)
        {
            // Keeping the elapsed time leaves the area routines, their steps and their timers
            // untouched and only moves the end point. With 7 ticks elapsed and a next Duration of
            // 5, RoutineDuration becomes 12, so the display carries on for 5 more ticks. The state
            // walks use this when passing a station while Running.
            if (keepElapsedTime)
            {
                RoutineDuration = ElapsedTimeOfCurrentRoutine + nextRoutine.Duration;
            }
            else
            {
                // 表示定義を取得
                MainAreaRoutine = Data.RoutineDefinition.MainAreaRoutines[nextStopRoutine.Main];
                // The area routines come from nextStopRoutine, whose Main, Left and Right index
                // the definition lists, while RoutineDuration below comes from nextRoutine. The
                // Departing-to-Running move passes the next stop's Running definition here.
                OptionalAreaRoutine.Left = Data.RoutineDefinition.OptionalAreaRoutines[nextStopRoutine.Left];
                OptionalAreaRoutine.Right = Data.RoutineDefinition.OptionalAreaRoutines[nextStopRoutine.Right];

                // 表示ステップを初期化
                MainAreaRoutine.StepIndex = 0;
                OptionalAreaRoutine.Left.StepIndex = 0;
                OptionalAreaRoutine.Right.StepIndex = 0;

                // 表示情報へ反映
                MainArea.Language = MainAreaRoutine.Current.Language;
                OptionalAreaLeft.Language = OptionalAreaRoutine.Left.Current.Language;
                OptionalAreaRight.Language = OptionalAreaRoutine.Right.Current.Language;
                OptionalAreaLeft.Mode = OptionalAreaRoutine.Left.Current.Mode;
                OptionalAreaRight.Mode = OptionalAreaRoutine.Right.Current.Mode;
                OptionalAreaLeft.Page = OptionalAreaRoutine.Left.Current.Page;
                OptionalAreaRight.Page = OptionalAreaRoutine.Right.Current.Page;

                // 時間管理の値をリセット
                RoutineDuration = nextRoutine.Duration;
                // Every counter restarts, so the new definition's Duration and each first step's
                // Duration are counted from zero on the next tick.
                ElapsedTimeOfCurrentRoutine = 0;
                MainAreaRoutine.ElapsedTime = 0;
                OptionalAreaRoutine.Left.ElapsedTime = 0;
                OptionalAreaRoutine.Right.ElapsedTime = 0;
            }
        }
        #endregion

        #region 車両情報の更新
        /// <summary>
        /// 列車情報を更新します。
        /// </summary>
        /// <param name="routine">表示定義情報</param>
        /// <param name="moveToNext">次の情報に推移するかどうか</param>
        private void UpdateTrainInfo(RoutineInfo routine, bool moveToNext)
        {
            // Route.TrainInfoCache is used as a stack. Going forward, the top entry is applied to
            // the new routine, which is then pushed only if HasValueChange. Going back, the
            // routine being left is popped if it had been pushed, and the new top is applied, so
            // each backward step undoes the push made by the matching forward step.
            if (moveToNext)
            {
                if (Route.TrainInfoCache.Count > 0)
                {
                    // 前回の表示定義情報を適用
                    routine.ApplyTrainInfo(Route.TrainInfoCache.Peek());
                }

                // 現在の表示定義を入れる
                if(routine.HasValueChange) Route.TrainInfoCache.Push(routine);
            }
            else
            {
                // 現在の表示定義を捨てる
                if (CurrentRoutineInfo.HasValueChange) Route.TrainInfoCache.Pop();

                // 前回の表示定義情報を適用
                if (Route.TrainInfoCache.Count > 0) routine.ApplyTrainInfo(Route.TrainInfoCache.Peek());
            }

            // 現在の表示定義を保持
            CurrentRoutineInfo = routine;

            // 適用
            TrainInfo.ApplyReferences(routine);
        }
        #endregion

        #region 列車状態の遷移
        /// <summary>
        /// 列車の状態を戻します。
        /// </summary>
        private void PrevTrainState()
        {
            // Walks the states backwards (Departing to Stopping, then Arriving, then Running, then
            // onto the previous station), repeating until it reaches a state whose definition
            // passes the duration test, or returning with no change at Stopping on the origin.
            var currentTrainState = TrainInfo.TrainState;
            var targetTrainState = currentTrainState;
            RoutineInfo routine;
            do
            {
                switch (targetTrainState)
                {
                    case TrainState.Running:
                        // From Running, a stop just behind sends the train back to Departing at
                        // that stop. Otherwise it goes back one passing station and stays Running,
                        // extending the current definition rather than replacing it.
                        if (Route.Prev.Stop)
                        {
                            targetTrainState = TrainState.Departing;

                            // 状態の更新
                            MoveToPrevStation();

                            // 定義の更新
                            routine = Route.Current.Departing;

                            // Every case uses the same test: a definition with positive Duration
                            // is shown, and one with Duration 0 is shown only while
                            // IgnoreRoutineDuration is set. Anything else is skipped, and the loop
                            // tries the state before it.
                            if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                            {
                                // 状態の更新
                                TrainInfo.TrainState = targetTrainState;

                                // 詳細路線図の更新
                                UpdateDetailedRouteMap(false, false, Data.DeviceSetting.DetailedRouteMap.Departing.StartFromPrev);

                                // 定義の更新
                                UpdateRoutine(routine, false);

                                // 列車情報の更新
                                UpdateTrainInfo(routine, false);

                                return;
                            }
                        }
                        else
                        {
                            // 状態の更新
                            MoveToPrevStation();

                            // 定義の更新
                            routine = Route.Current.Running;

                            if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                            {
                                // 詳細路線図の更新
                                UpdateDetailedRouteMap(true, false, Data.DeviceSetting.DetailedRouteMap.Running.StartFromPrev);

                                // 定義の更新
                                UpdateRoutine(routine, true);

                                // 列車情報の更新
                                UpdateTrainInfo(routine, false);

                                return;
                            }
                        }
                        break;
                    case TrainState.Arriving:
                        // Arriving goes back to Running at the same station without moving along
                        // the route.
                        targetTrainState = TrainState.Running;

                        // 定義の更新
                        routine = Route.Current.Running;

                        if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                        {
                            // 状態の更新
                            TrainInfo.TrainState = targetTrainState;

                            // 詳細路線図の更新
                            UpdateDetailedRouteMap(false, false, Data.DeviceSetting.DetailedRouteMap.Running.StartFromPrev);

                            // 定義の更新
                            UpdateRoutine(routine, false);

                            // 列車情報の更新
                            UpdateTrainInfo(routine, false);

                            return;
                        }
                        break;
                    case TrainState.Stopping:
                        // Stopping at the origin is the first state of a run, so the method
                        // returns with nothing changed.
                        if (Route.AtOrigin) return;
                        targetTrainState = TrainState.Arriving;

                        // 定義の更新
                        routine = Route.Current.Arriving;

                        if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                        {
                            // 状態の更新
                            TrainInfo.TrainState = targetTrainState;

                            // 詳細路線図の更新
                            UpdateDetailedRouteMap(true, false, Data.DeviceSetting.DetailedRouteMap.Arriving.StartFromPrev);

                            // 定義の更新
                            UpdateRoutine(routine, false);

                            // 列車情報の更新
                            UpdateTrainInfo(routine, false);

                            return;
                        }
                        break;
                    case TrainState.Departing:
                        // Departing goes back to Stopping at the same station.
                        targetTrainState = TrainState.Stopping;

                        // 定義の更新
                        routine = Route.Current.Stopping;

                        if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                        {
                            // 状態の更新
                            TrainInfo.TrainState = targetTrainState;

                            // 詳細路線図の更新
                            UpdateDetailedRouteMap(false, false, Data.DeviceSetting.DetailedRouteMap.Stopping.StartFromPrev);

                            // 定義の更新
                            UpdateRoutine(routine, false);

                            // 列車情報の更新
                            UpdateTrainInfo(routine, false);

                            return;
                        }
                        break;
                }
            }
            while (true);
        }

        /// <summary>
        /// 列車の状態を進めます。
        /// </summary>
        private void NextTrainState()
        {
            // Walks the states forward (Running, Arriving, Stopping, Departing, then Running at
            // the next station), skipping any state whose definition fails the duration test. It
            // stops when a state is shown, when the terminal is finished, or when CurrentPos runs
            // past the stations.
            var currentTrainState = TrainInfo.TrainState;
            var targetTrainState = currentTrainState;
            RoutineInfo routine;

            while (Route.CurrentPos < Route.Stations.Count)
            {
                switch (targetTrainState)
                {
                    case TrainState.Running:
                        // While Running, a stop at the current station leads to Arriving there. A
                        // passing station moves the route on by one and stays Running, extending
                        // the current definition with keepElapsedTime so the display sequence is
                        // not restarted.
                        if (Route.Current.Stop)
                        {
                            targetTrainState = TrainState.Arriving;

                            // 定義の取得
                            routine = Route.Current.Arriving;

                            // 表示定義の実行時間が0より大きい、または0でIgnoreRoutineDuration==trueのとき
                            if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                            {
                                // 状態の更新
                                TrainInfo.TrainState = targetTrainState;

                                // 詳細路線図の更新
                                UpdateDetailedRouteMap(false, false, Data.DeviceSetting.DetailedRouteMap.Arriving.StartFromPrev);

                                // 定義の更新
                                UpdateRoutine(routine, false);

                                // 列車情報の更新
                                UpdateTrainInfo(routine, true);

                                return;
                            }
                        }
                        else
                        {
                            // 状態の更新
                            MoveToNextStation();

                            // 定義の更新
                            routine = Route.Current.Running;

                            // 表示定義の実行時間が0より大きい、または0でIgnoreRoutineDuration==trueのとき
                            if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                            {
                                // 詳細路線図の更新
                                UpdateDetailedRouteMap(true, false, Data.DeviceSetting.DetailedRouteMap.Running.StartFromPrev);

                                // 定義の更新
                                UpdateRoutine(routine, true);

                                // 列車情報の更新
                                UpdateTrainInfo(routine, true);

                                return;
                            }
                        }
                        // A skipped definition leaves targetTrainState at the state just tried, so
                        // the next loop pass moves on from it.
                        break;
                    case TrainState.Arriving:
                        // Entering Stopping is the one case in this method that refreshes arrival
                        // times with accumulateArrivalTimeFromNext set.
                        targetTrainState = TrainState.Stopping;

                        // 定義の更新
                        routine = Route.Current.Stopping;

                        // 表示定義の実行時間が0より大きい、または0でIgnoreRoutineDuration==trueのとき
                        if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                        {
                            // 状態の更新
                            TrainInfo.TrainState = targetTrainState;

                            // 詳細路線図の更新
                            UpdateDetailedRouteMap(true, true, Data.DeviceSetting.DetailedRouteMap.Stopping.StartFromPrev);

                            // 定義の更新
                            UpdateRoutine(routine, false);

                            // 列車情報の更新
                            UpdateTrainInfo(routine, true);

                            return;
                        }
                        break;
                    case TrainState.Stopping:
                        // At the terminal, Stopping is the last state: IsFinished is set for
                        // NextRoutine to act on, and nothing else changes.
                        if (!Route.AtTerminal)
                        {
                            targetTrainState = TrainState.Departing;
                            // 定義の更新
                            routine = Route.Current.Departing;

                            // 表示定義の実行時間が0より大きい、または0でIgnoreRoutineDuration==trueのとき
                            if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                            {
                                // 状態の更新
                                TrainInfo.TrainState = targetTrainState;

                                // 詳細路線図の更新
                                UpdateDetailedRouteMap(false, false, Data.DeviceSetting.DetailedRouteMap.Departing.StartFromPrev);

                                // 定義の更新
                                UpdateRoutine(routine, false);

                                // 列車情報の更新
                                UpdateTrainInfo(routine, true);

                                return;
                            }
                        }
                        else
                        {
                            // 実行の終了を記録
                            IsFinished = true;
                            return;
                        }
                        break;
                    case TrainState.Departing:
                        // Departing at the terminal also ends the run.
                        if (!Route.AtTerminal)
                        {
                            targetTrainState = TrainState.Running;

                            // The next stop's Running definition is read before the route moves,
                            // while NextStop still refers to the stop ahead of the one being left.
                            // It supplies the area routines and the train info, while the duration
                            // comes from the new current station's Running definition.
                            var runningToNextStop = Route.NextStop.Running;

                            // 状態の更新
                            MoveToNextStation();

                            // 定義の取得
                            routine = Route.Current.Running;

                            // 表示定義の実行時間が0より大きい、または0でIgnoreRoutineDuration==trueのとき
                            if (routine.Duration > 0 || (routine.Duration == 0 && IgnoreRoutineDuration))
                            {
                                // 状態の更新
                                TrainInfo.TrainState = targetTrainState;

                                // 詳細路線図の更新
                                UpdateDetailedRouteMap(false, false, Data.DeviceSetting.DetailedRouteMap.Running.StartFromPrev);

                                // 定義の更新
                                UpdateRoutine(routine, runningToNextStop, false);

                                // 列車情報の更新
                                UpdateTrainInfo(runningToNextStop, true);

                                return;
                            }
                        }
                        else
                        {
                            // 実行の終了を記録
                            IsFinished = true;
                            return;
                        }
                        break;
                }
            }
        }
        #endregion

        #region 列車に関する情報更新
        /// <summary>
        /// Replaces StationInfo with a new object for the given stop, which always raises
        /// PropertyChanged, and sets each car's CarPosition to its index plus the stop's
        /// StopPosOffset.
        /// </summary>
        private void SetCurrentStationInfo(RouteElement nextStop)
        {
            StationInfo = new RuntimeStationInfo() { StationInfo = LineInfo[nextStop.Ref] };

            for (sbyte i = 0; i < TrainInfo.Cars.Count; i++)
            {
                // With StopPosOffset 2, cars 0 to 3 get positions 2 to 5.
                TrainInfo.Cars[i].CarPosition = (sbyte)(i + nextStop.StopPosOffset);
            }
        }
        #endregion

        #region 実行と停止
        /// <summary>
        /// 定期処理を開始します。
        /// </summary>
        private void Start()
        {
            // This acts only after Reset has enabled execution. The clock is set at once, and a
            // due time of 0 makes the first tick immediate.
            if (CanExecute)
            {
                var time = DateTime.Now;
                Time.Hour = time.Hour.ToString();
                Time.Minute = time.ToString("mm");
                Timer.Change(0, 992);
            }
        }

        /// <summary>
        /// 定期処理を停止します。
        /// </summary>
        private void Stop()
        {
            // Disables ticks; a dispatcher call already queued by an earlier tick can still run.
            Timer.Change(Timeout.Infinite, 992);
        }
        #endregion
        #endregion

        #region パブリックメソッド
        #region 初期化
        /// <summary>
        /// ネクスト表示を初期化します。
        /// </summary>
        internal void Initialize()
        {
            // Validation comes first, so every route station Ref must index LineInfo before
            // Route.Initialize and the station links run.
            if (Data == null) throw new Exception("実行データが見つかりません。");

            // 各駅情報を参照したコレクションに初期情報を割り当て
            if (Route.Stations.Any(r => r.Ref >= LineInfo.Count)) throw new Exception("経路のすべての駅参照は0以上" + LineInfo.Count + "未満の数値が指定されている必要があります。");

            Route.Initialize();

            // ApplyRouteInfo and InitializeDetailedRouteMap read Route.StationsAhead and
            // Route.Origin, so they come after Route.Initialize.
            ApplyRouteInfo();
            InitializeDetailedRouteMap();
            InitializeRouteMapDisplayDefs();

            // 車両情報
            TrainInfo.Cars = TrainInfo.CarsDefinition[0].Cars;

            // The first car set definition is used. Head and tail are flagged only when it has
            // cars, because First and Last throw on an empty sequence.
            if (TrainInfo.Cars.Count > 0)
            {
                // Train reverses the car order for Opposite, so head and tail are flagged
                // according to the current direction.
                Train.First().IsTrainHead = true;
                Train.Last().IsTrainTail = true;
            }

            // 初期化フラグ
            IsInitialized = true;
        }

        /// <summary>
        /// ネクスト表示のプロパティ値を初期状態に戻します。
        /// </summary>
        internal void Reset()
        {
            // CanExecute goes false first, so routine changes from ticks or callers do nothing
            // while the state is rebuilt. If Initialize has not run, it stays false and nothing
            // can execute.
            CanExecute = false;
            if (IsInitialized)
            {
                IsTrainStateChanging = true;

                // 終了フラグを折る
                IsFinished = false;

                // 状態を復元
                TrainInfo.TrainState = TrainState.Stopping;

                // 表示を初期化
                Route.MoveToOrigin();

                // ループ種別に基づき、経路を初期化
                if (Route.LoopOperation && Route.IsValidLoopSetting)
                {
                    // On a valid loop route, the RouteInfo links are rebuilt after returning to
                    // the origin.
                    ApplyRouteInfo();
                }

                // 路線情報を初期化
                LineInfo.ForEach(s => { s.InitializeStationState(); });

                // 始発駅を定義
                var origin = Route.Origin;
                // Execution restarts in the origin's Stopping state, which matches the
                // TrainInfo.TrainState set above.
                var routine = origin.Stopping;

                // データを代入
                SetCurrentStationInfo(origin);
                if (!origin.IsTerminal)
                {
                    // MoveToPrevStation で始発駅に戻ったときと同じく、次の停車駅を表示する
                    StationInfo.StationStateOfNext = Route.Next.Stop ? StationState.Stop : StationState.Pass;
                    StationInfo.NextStop = LineInfo[Route.NextStop.Ref];
                }
                // UpdateTrainInfo must come before UpdateRoutine here, and moveToNext true pushes
                // the origin routine onto the cache when it sets train info, giving the stack the
                // bottom entry that backward moves peek at.
                UpdateTrainInfo(routine, true);
                UpdateRoutine(routine, false);

                // Arrival times are refreshed with the same flags that NextTrainState uses on
                // entering Stopping.
                UpdateDetailedRouteMap(true, true, Data.DeviceSetting.DetailedRouteMap.Stopping.StartFromPrev);


                IsTrainStateChanging = false;
                // Only from here can PrevRoutine, NextRoutine and Start act.
                CanExecute = true;
            }
        }

        /// <summary>
        /// ネクスト表示を切り替えます。
        /// </summary>
        internal void Reverse()
        {
        }
        #endregion

        #region 実行
        /// <summary>
        /// 表示定義を一つ戻します。
        /// </summary>
        internal void PrevRoutine()
        {
            if (CanExecute)
            {
                // Ticks are suspended during the change. The timer restarts only while running,
                // with a due time of 992, so the new state gets a full period before its first
                // tick.
                Timer.Change(Timeout.Infinite, 992);
                PrevTrainState();
                if (CanExecute && isRunning) Timer.Change(992, 992);
            }
        }

        /// <summary>
        /// 表示定義を一つ進めます。
        /// </summary>
        internal void NextRoutine()
        {
            if (CanExecute)
            {
                Timer.Change(Timeout.Infinite, 992);
                NextTrainState();
                // NextTrainState sets IsFinished at the terminal, in Stopping or Departing. What
                // follows depends on Data.Setting.AfterTermination.
                if (IsFinished)
                {
                    switch (Data.Setting.AfterTermination)
                    {
                        case AfterTerminationAction.Restart:
                            // Reset returns to the origin and re-enables execution, so the timer
                            // restarted below continues from there.
                            Reset();
                            break;
                        case AfterTerminationAction.CloseWindow:
                            // This only raises ExecutionFinished. CanExecute is unchanged, so the
                            // timer below is still restarted while running.
                            if (ExecutionFinished != null) ExecutionFinished(this, new EventArgs());
                            break;
                        default:
                        // For Nothing and Next, CanExecute stays true and IsFinished stays set.
                        // Later ticks call NextRoutine again, which sets IsFinished again at the
                        // terminal.
                        case AfterTerminationAction.Nothing:
                        case AfterTerminationAction.Next:
                            break;
                    }
                }
                if (CanExecute && isRunning) Timer.Change(992, 992);
            }
        }
        #endregion
        #endregion

        #region 表示に用いる情報
        /// <summary>
        /// 時刻情報
        /// </summary>
        public Time Time { get; private set; }

        #region システムの初期化・終了に用いる情報
        /// <summary>
        /// システムのタイトル
        /// </summary>
        public string Title { get { return Data.Title; } }
        #endregion

        #region システムの実行・停止に関する情報
        /// <summary>
        /// 経路情報の終端に到達したときに実行する処理
        /// </summary>
        public AfterTerminationAction AfterTermination
        {
            get
            {
                return Data.Setting.AfterTermination;
            }
            set
            {
                // Reads and writes go through to Data.Setting, and PropertyChanged is raised only
                // on an actual change.
                if (Data.Setting.AfterTermination != value)
                {
                    Data.Setting.AfterTermination = value;
                    OnPropertyChanged("AfterTermination");
                }
            }
        }
        #endregion

        #region 車両に関する情報
        /// <summary>
        /// 列車情報
        /// </summary>
        public TrainInfo TrainInfo { get { return Data.DeviceSetting.TrainInfoDefinition; } }

        /// <summary>
        /// 現在の駅情報
        /// </summary>
        public RuntimeStationInfo StationInfo
        {
            get { return stationInfo; }
            private set
            {
                if(stationInfo != value)
                {
                    stationInfo = value;
                    OnPropertyChanged("StationInfo");
                }
            }
        }
        #endregion

        #region 駅線情報に関する情報
        /// <summary>
        /// 主表示エリアの表示定義
        /// </summary>
        public DisplayInfo MainArea { get; set; }

        /// <summary>
        /// 測表示エリア左の表示定義
        /// </summary>
        public OptionalAreaDisplayInfo OptionalAreaLeft { get; set; }

        /// <summary>
        /// 測表示エリア右の表示定義
        /// </summary>
        public OptionalAreaDisplayInfo OptionalAreaRight { get; set; }
        #endregion

        #region ネクスト表示の定義に関する情報
        /// <summary>
        /// 現在の表示定義で経過した回数
        /// </summary>
        public int ElapsedTimeOfCurrentRoutine
        {
            get { return elapsedTimeOfCurrentRoutine; }
            private set
            {
                // Update sets this on every counted tick, so bindings see the count change about
                // once per timer period.
                if (elapsedTimeOfCurrentRoutine != value)
                {
                    elapsedTimeOfCurrentRoutine = value;
                    OnPropertyChanged("ElapsedTimeOfCurrentRoutine");
                }
            }
        }
        #endregion

        #region ネクスト実行・停止のボタンハンドラ
        /// <summary>
        /// ネクストの予定表示情報を実行・停止を切り替えます。
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                if (isRunning != value)
                {
                    // Start or Stop runs before isRunning changes. If CanExecute is false, Start
                    // does nothing, yet isRunning still becomes true, so a later PrevRoutine or
                    // NextRoutine arms the timer.
                    if (value) Start(); else Stop();
                    isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>
        /// 実行待機時間を無視するかどうかを取得・設定します。
        /// </summary>
        public bool IgnoreRoutineDuration
        {
            get { return ignoreRoutineDuration; }
            set
            {
                // Read by Update and by the duration test in both state walks. When set, it stops
                // automatic advancing and lets zero-length definitions be shown.
                if(ignoreRoutineDuration != value)
                {
                    ignoreRoutineDuration = value;
                    OnPropertyChanged("IgnoreRoutineDuration");
                }
            }
        }
        #endregion

        #region ネクスト経歴表示に関する情報
        public List<DetailedRouteMapElement> DetailedRouteMap
        {
            get { return detailedRouteMap; }
            private set
            {
                if (detailedRouteMap != value)
                {
                    detailedRouteMap = value;
                    OnPropertyChanged("DetailedRouteMap");
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Stations of the line; a station's Ref is its index in this list everywhere in the class.
        /// </summary>
        public List<StationInfo> LineInfo { get { return Data.Line.Stations; } }
        public IEnumerable<Car> Train
        {
            get
            {
                if(Route.Direction == Direction.Forward)
                {
                    // Data.TrainInfo and TrainInfo are the same object,
                    // Data.DeviceSetting.TrainInfoDefinition.
                    return Data.TrainInfo.Cars;
                }
                else
                {
                    // Enumerable.Reverse yields the cars from last to first without changing the
                    // list.
                    return Enumerable.Reverse(TrainInfo.Cars);
                }
            }
        }
        /// <summary>
        /// Route belongs to Data and holds the position, direction, loop state and train info stack
        /// used by every move.
        /// </summary>
        private Route Route { get { return Data.Route; } }
        public ObservableCollection<RouteMapDisplayDefinition> RouteMapDisplayDefs { get { return Data.DeviceSetting.RouteMapDisplayDefinitions; } }
    }
    #endregion
    #endregion
}
