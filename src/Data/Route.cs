/*
 * Models a train's run over an ordered list of stations and tracks its position as a pair:
 * CurrentPos in Stations and CurrentLoopCount, the zero-based pass. When LoopOperation is on and
 * the loop setting is valid, the section from LoopStartPos to the last station is run LoopCount
 * times in all. The editable fields are XML-serialized, while the XmlIgnore members are derived
 * from the position pair at runtime. Initialize and every Move method end by rewriting flags on
 * the shared RouteElement instances. UpdateArrivalTime and GetOmissionsAppliedStationsAhead also
 * write display values onto those same instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 列車が走行する経路と、その上の列車の現在位置を表します。
    /// </summary>
    public class Route : NextStationData
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public Route()
        {
            // Both collections start empty, so MoveToOrigin and the queries never meet a null
            // list; TrainInfoCache has a private setter, so it is only ever created here.
            Stations = new ObservableCollection<RouteElement>();
            TrainInfoCache = new Stack<RoutineInfo>();
        }

        #region ファイルに保存される情報
        /// <summary>経路の駅を走行順に取得または設定します。</summary>
        [XmlArrayItem("Station")]
        public ObservableCollection<RouteElement> Stations { get; set; }

        /// <summary>列車の運行方向を取得または設定します。</summary>
        [XmlAttribute]
        public Direction Direction { get; set; }

        /// <summary>折り返し運転 (ループ区間の周回) を行うかどうかを取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool LoopOperation { get; set; }

        /// <summary>ループ区間を走行する回数を取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte LoopCount { get; set; }

        /// <summary>ループ区間の始まりの駅の、経路上の位置を取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(typeof(ushort), "0")]
        public ushort LoopStartPos { get; set; }
        #endregion

        #region 実行時の情報
        /// <summary>現在の駅の、経路上の位置を取得します。</summary>
        [XmlIgnore]
        public int CurrentPos { get; private set; }

        /// <summary>走行し終えたループ区間の回数を取得します。</summary>
        [XmlIgnore]
        public int CurrentLoopCount { get; private set; }

        /// <summary>列車情報を変更した表示定義を、適用した順に保持します。</summary>
        [XmlIgnore]
        public Stack<RoutineInfo> TrainInfoCache { get; private set; }

        /// <summary>ループ区間の設定が有効かどうかを取得します。</summary>
        [XmlIgnore]
        public bool IsValidLoopSetting => LoopCount > 0 && LoopStartPos < Stations.Count;

        /// <summary>現在の駅がループ区間にあるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool AtLoopSection => CurrentPos >= LoopStartPos;

        /// <summary>現在の駅がループ区間より前にあるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool AtBeforeLoopSection => CurrentPos < LoopStartPos;

        /// <summary>
        /// Throws if Stations is empty. Every Move method reaches this through UpdatePositionFlags,
        /// so a route needs at least one station before Initialize.
        /// </summary>
        [XmlIgnore]
        public RouteElement Current => Stations[CurrentPos];

        [XmlIgnore]
        public RouteElement Origin => Stations[0];

        /// <summary>
        /// The station passed last, including stations from earlier passes. With four stations,
        /// LoopStartPos 1 and LoopCount 2, at position 1 in pass 1 this is station 3 from pass 0.
        /// It is null at the origin.
        /// </summary>
        [XmlIgnore]
        public RouteElement Prev => StationsBehind.LastOrDefault();

        /// <summary>
        /// Index 0 of StationsAhead is the current station, so index 1 is the next one, which may
        /// be the loop's restart station. It is null at the terminal.
        /// </summary>
        [XmlIgnore]
        public RouteElement Next => StationsAhead.ElementAtOrDefault(1);

        /// <summary>現在の駅より先の最初の停車駅を取得します。</summary>
        [XmlIgnore]
        public RouteElement NextStop => StationsAhead.Skip(1).FirstOrDefault(e => e.Stop);

        /// <summary>次の停車駅のすぐ次の駅を取得します。</summary>
        [XmlIgnore]
        public RouteElement AfterNextStop => StationsAfterNextStop.FirstOrDefault();

        /// <summary>次の停車駅の次の停車駅を取得します。</summary>
        [XmlIgnore]
        public RouteElement StopAfterNextStop => StationsAfterNextStop.FirstOrDefault(e => e.Stop);

        /// <summary>
        /// Position 0 counts only in pass 0, because a loop starting at 0 revisits it.
        /// </summary>
        [XmlIgnore]
        public bool AtOrigin => CurrentPos == 0 && CurrentLoopCount == 0;

        /// <summary>
        /// Without a valid loop setting, Passes is 1, so only CurrentLoopCount 0 qualifies.
        /// </summary>
        [XmlIgnore]
        public bool AtTerminal => CurrentPos == Stations.Count - 1 && CurrentLoopCount == Passes - 1;

        /// <summary>
        /// 現在の駅から終着駅までの駅を、残りのループ区間の周回を含めて走行順に取得します。同じ駅が複数回現れることがあります。
        /// </summary>
        [XmlIgnore]
        public List<RouteElement> StationsAhead
        {
            get
            {
                // Rest of the current pass, then one full loop section for each remaining pass.
                // With four stations, LoopStartPos 1 and LoopCount 2, position 3 in pass 0 gives
                // 3, 1, 2, 3. A new list is built on each call.
                var ahead = Stations.Skip(CurrentPos).ToList();
                for (int loop = CurrentLoopCount + 1; loop < Passes; loop++)
                {
                    ahead.AddRange(Stations.Skip(LoopStartPos));
                }
                return ahead;
            }
        }

        /// <summary>
        /// 始発駅から現在の駅の手前までに走行した駅を、走行順に取得します。
        /// </summary>
        [XmlIgnore]
        public List<RouteElement> StationsBehind
        {
            get
            {
                // Each finished pass adds its whole span from its own start, then the current pass
                // adds the stations up to, but not including, CurrentPos. For the same loop at
                // position 2 in pass 1, this gives 0, 1, 2, 3 and then 1.
                var behind = new List<RouteElement>();
                for (int loop = 0; loop < CurrentLoopCount; loop++)
                {
                    behind.AddRange(Stations.Skip(PassStartPos(loop)));
                }
                behind.AddRange(Stations.Skip(PassStartPos(CurrentLoopCount)).Take(CurrentPos - PassStartPos(CurrentLoopCount)));
                return behind;
            }
        }

        /// <summary>経路を走行する回数 (ループ区間の周回を含む) を取得します。</summary>
        private int Passes => LoopOperation && IsValidLoopSetting ? LoopCount : 1;
        #endregion

        #region メソッド
        /// <summary>
        /// 実行のために経路を初期化し、列車を始発駅に置きます。
        /// </summary>
        internal void Initialize()
        {
            // Copies the route's direction onto every element, which exposes it as its own
            // notifying property.
            foreach (var e in Stations) e.Direction = Direction;
            MoveToOrigin();
        }

        /// <summary>
        /// 列車を始発駅に戻し、列車情報の履歴を破棄します。
        /// </summary>
        internal void MoveToOrigin()
        {
            CurrentPos = 0;
            CurrentLoopCount = 0;
            // Every return to the origin also empties the history of applied train-info
            // definitions.
            TrainInfoCache.Clear();
            UpdatePositionFlags();
        }

        /// <summary>
        /// 列車を次の駅に進めます。終着駅では何もしません。
        /// </summary>
        internal void MoveToNext()
        {
            // Moves forward within a pass. At the last station it either wraps to LoopStartPos for
            // the next pass or, in the final pass, keeps the position, so repeated calls at the
            // terminal change nothing.
            if (CurrentPos < Stations.Count - 1)
            {
                CurrentPos++;
            }
            else if (CurrentLoopCount < Passes - 1)
            {
                // ループ区間の始まりに戻る
                CurrentPos = LoopStartPos;
                CurrentLoopCount++;
            }
            // Flags are refreshed even when the position stayed the same.
            UpdatePositionFlags();
        }

        /// <summary>
        /// 列車を前の駅に戻します。始発駅では何もしません。
        /// </summary>
        internal void MoveToPrev()
        {
            // PassStartPos is 0 in pass 0 and LoopStartPos later. So stepping back from the loop
            // start in a later pass lands on the last station of the previous pass, not on
            // LoopStartPos - 1.
            if (CurrentPos > PassStartPos(CurrentLoopCount))
            {
                CurrentPos--;
            }
            else if (CurrentLoopCount > 0)
            {
                // 前の周回のループ区間の終わりに戻る
                CurrentPos = Stations.Count - 1;
                CurrentLoopCount--;
            }
            UpdatePositionFlags();
        }

        /// <summary>
        /// 先の各停車駅に到着するまでの時間 (分) を、各表示定義の実行時間から求めます。
        /// </summary>
        /// <param name="accumulateArrivalTimeFromNext">列車が現在の駅に停車しており、次の駅から時間を加算するかどうか</param>
        internal void UpdateArrivalTime(bool accumulateArrivalTimeFromNext)
        {
            // Every station starts at 0, so stations behind the train and passing stations lose
            // any old time.
            var times = Stations.ToDictionary(e => e, e => 0);
            var reached = new HashSet<RouteElement>();
            int seconds = 0;
            // With the flag set, the current station is skipped and counting starts at the next
            // station's running phase. Otherwise the current station's own running and arriving
            // phases count too.
            foreach (var e in StationsAhead.Skip(accumulateArrivalTimeFromNext ? 1 : 0))
            {
                // Negative durations count as 0. With every duration 30 and the train stopped at
                // the origin: passing station 1 adds 30, stop station 2 adds 30 + 30 to reach 90
                // seconds, which rounds up to 2 minutes, then its stopping and departing phases
                // add 60 more.
                seconds += Math.Max((short)0, e.Running.Duration);
                if (!e.Stop) continue;

                seconds += Math.Max((short)0, e.Arriving.Duration);
                // ループで同じ駅が再び現れる場合は、最も近い到着時間を残す
                if (reached.Add(e)) times[e] = (seconds + 59) / 60;
                // A stop's dwell and departure delay every later station but not that stop itself.
                seconds += Math.Max((short)0, e.Stopping.Duration) + Math.Max((short)0, e.Departing.Duration);
            }
            // The setter only notifies for stations whose minutes actually changed.
            foreach (var time in times) time.Key.AccumulatedArrivalTime = time.Value;
        }

        /// <summary>
        /// 現在の駅の省略区間を除いた、先の駅を取得します。省略区間の前後の駅には省略の始終端を設定します。
        /// </summary>
        /// <param name="startFromPrev">前の駅から取得するかどうか</param>
        internal List<RouteElement> GetOmissionsAppliedStationsAhead(bool startFromPrev)
        {
            // StationsAhead returns a new list, so the insert and removals below leave the route
            // itself unchanged.
            var stations = StationsAhead;
            if (startFromPrev && !AtOrigin) stations.Insert(0, Prev);

            // Markers left by the previous station's omissions are cleared first, so only the
            // current station's ranges end up marked.
            foreach (var e in Stations)
            {
                e.IsOmissionStart = false;
                e.IsOmissionEnd = false;
            }
            foreach (var omission in Current.Omissions)
            {
                // Start and End are inclusive positions in Stations. If End is below Start, the
                // count is negative and Take returns nothing. Removal matches by element, so in a
                // loop route every pass's copy of those stations is removed.
                var omitted = Stations.Skip(omission.Start).Take(omission.End - omission.Start + 1).ToList();
                stations.RemoveAll(omitted.Contains);
                // The neighbours just outside the range get the markers. For an omission from 1 to
                // 2 on five stations, station 0 is the start and station 3 the end. A range that
                // touches either end of the route marks nothing on that side.
                if (omission.Start > 0) Stations[omission.Start - 1].IsOmissionStart = true;
                if (omission.End + 1 < Stations.Count) Stations[omission.End + 1].IsOmissionEnd = true;
            }
            return stations;
        }

        /// <summary>
        /// 指定した周回が経路のどの位置から始まるかを取得します。
        /// </summary>
        private int PassStartPos(int loop)
        {
            // Only pass 0 begins at the first station; every later pass restarts at the loop
            // section.
            return loop == 0 ? 0 : LoopStartPos;
        }

        /// <summary>
        /// 次の停車駅より先の駅を走行順に取得します。
        /// </summary>
        private IEnumerable<RouteElement> StationsAfterNextStop
        {
            get
            {
                var ahead = StationsAhead;
                // Searching from index 1 skips the current station and finds the next stop; the
                // result begins just after it.
                return ahead.Skip(ahead.FindIndex(1, e => e.Stop) + 1);
            }
        }

        /// <summary>
        /// 各駅の現在駅・始発駅・終着駅のフラグを、列車の位置に合わせて更新します。
        /// ループ区間で再び走行する駅は、始発駅や終着駅として扱いません。
        /// </summary>
        private void UpdatePositionFlags()
        {
            var current = Current;
            foreach (var e in Stations)
            {
                e.IsCurrent = e == current;
                // With LoopStartPos above 0, the first station is never revisited, so it stays the
                // origin in every pass. With a loop starting at 0, it is the origin only in pass
                // 0.
                e.IsOrigin = e == Stations[0] && (CurrentLoopCount == 0 || LoopStartPos > 0);
                // The last station is flagged as the terminal only in the final pass; earlier
                // passes through it show it as an ordinary station.
                e.IsTerminal = e == Stations[Stations.Count - 1] && CurrentLoopCount == Passes - 1;
            }
        }
        #endregion
    }
}
