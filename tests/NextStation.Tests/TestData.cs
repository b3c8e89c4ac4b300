/*
 * Builds, in code, the pieces a test needs and chains them into a running model.
 * CreateModel(Route) calls CreateData, which pairs the route with a freshly built device setting
 * and, unless a line is given, a five-station line matching CreateRoute's station refs 0 to 4. The
 * result is then initialized and reset. Every call builds new objects, so tests share no state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelveDor.NextStation.Data;
using PelveDor.NextStation.Model;

namespace PelveDor.NextStation.Tests
{
    /// <summary>
    /// テスト用の路線・表示装置設定・経路をコードで組み立てます (XML の表示装置設定は WPF の型を含み、ここでは読めないため)。
    /// </summary>
    internal static class TestData
    {
        /// <summary>駅 0 から count-1 までの路線と、その全体を結ぶ支線1本を作成します。</summary>
        internal static Line CreateLine(int count)
        {
            // count must be at least 1, since count - 1 is cast to ushort; for count 5 the single
            // branch runs from 0 to 4. Station i gets names suffixed by i, for example "駅2",
            // "えき2", "Station 2", and an empty platform collection.
            return new Line
            {
                BranchDefinitions = new List<BranchDefinition> { new BranchDefinition { UpstreamEnd = 0, DownstreamEnd = (ushort)(count - 1) } },
                Stations = Enumerable.Range(0, count).Select(i => new StationInfo { Kanji = "駅" + i, Hiragana = "えき" + i, English = "Station " + i, Platforms = new ObservableCollection<PlatformInfo>() }).ToList(),
            };
        }

        /// <summary>種別2つ・行先2つ・3両編成の表示装置設定を作成します。</summary>
        internal static DeviceSetting CreateDeviceSetting()
        {
            // Only the color and route-map collections are assigned here. WindowSettings,
            // RoutineDefinition and TrainInfoDefinition are used below without assignment, so the
            // constructor must already create them.
            var device = new DeviceSetting
            {
                ColorDefinition = new ColorDefinition { LineColorDefinition = new LineColorDefinition { Settings = new Collections.ObservableCollection<LineColorDefinition.LineColorSetting>() } },
                RouteMapDisplayDefinitions = new Collections.ObservableCollection<RouteMapDisplayDefinition>(),
            };
            device.WindowSettings.Add(new WindowSetting());
            // The main-area routine cycles three languages for 2 each, 6 in total.
            device.RoutineDefinition.MainAreaRoutines.Add(new Routine
            {
                Title = "言語",
                Steps = new List<Step> { new Step { Language = Language.Kanji, Duration = 2 }, new Step { Language = Language.Hiragana, Duration = 2 }, new Step { Language = Language.English, Duration = 2 } },
            });
            // The optional-area routine shows the detailed route map for 3, then the door view for
            // 3.
            device.RoutineDefinition.OptionalAreaRoutines.Add(new Routine
            {
                Title = "路線図と扉",
                Steps = new List<Step> { new Step { Mode = OptionalAreaMode.DetailedRouteMap, Duration = 3 }, new Step { Mode = OptionalAreaMode.Door, Duration = 3 } },
            });
            var info = device.TrainInfoDefinition;
            // List position is the reference number: type 0 is 各駅停車 and destination 0 is 駅4, which
            // CreateRoute selects at its first station.
            info.TrainTypes.Add(new TrainInfoSetting { Kanji = "各駅停車" });
            info.TrainTypes.Add(new TrainInfoSetting { Kanji = "快速" });
            info.Destinations.Add(new Destination { Kanji = "駅4" });
            info.Destinations.Add(new Destination { Kanji = "駅3" });
            // One train definition with three cars numbered "1" to "3".
            info.CarsDefinition.Add(new Train { Cars = new ObservableCollection<Car> { new Car { CarNumber = "1" }, new Car { CarNumber = "2" }, new Car { CarNumber = "3" } } });
            return device;
        }

        /// <summary>4つの表示定義の実行時間がすべて duration の経路上の駅を作成します。</summary>
        internal static RouteElement Station(ushort stationRef, bool stop = true, short duration = 1)
        {
            // Ref is an index into Line.Stations.
            return new RouteElement
            {
                Ref = stationRef,
                Stop = stop,
                Running = new RoutineInfo { Duration = duration },
                Arriving = new RoutineInfo { Duration = duration },
                Stopping = new RoutineInfo { Duration = duration },
                Departing = new RoutineInfo { Duration = duration },
            };
        }

        /// <summary>駅 0 (停車)、1 (通過)、2、3、4 (停車) の経路。始発駅で種別0・行先0を設定します。</summary>
        internal static Route CreateRoute(Direction direction = Direction.Forward, short duration = 1)
        {
            var route = new Route { Direction = direction };
            route.Stations.Add(Station(0, true, duration));
            // Station 1 is passed, not stopped at.
            route.Stations.Add(Station(1, false, duration));
            route.Stations.Add(Station(2, true, duration));
            route.Stations.Add(Station(3, true, duration));
            route.Stations.Add(Station(4, true, duration));
            // Only the first station's Stopping routine sets a train type and destination; the
            // other stations keep their defaults.
            route.Stations[0].Stopping.TrainTypeRef = 0;
            route.Stations[0].Stopping.DestinationRef = 0;
            return route;
        }

        /// <summary>
        /// 経路に表示装置設定と路線を、ExecutionData.UpdateFileInfo と同じ順で適用した列車設定を作成します。
        /// 追加駅情報は空で、その適用 (乗換案内の型が WPF の型を含む) はここでは実行できないため省きます。
        /// </summary>
        internal static ExecutionData CreateData(Route route, Line line = null)
        {
            var data = new ExecutionData { Title = "テスト", Route = route };
            var device = CreateDeviceSetting();
            data.DeviceSetting = device;
            // The default five-station line only covers refs 0 to 4, so a route that goes further
            // needs a larger line passed in.
            data.Line = line ?? CreateLine(5);
            // Line colors are applied after the line is attached, from the same device's color
            // definition, whose settings list is empty.
            data.Line.ApplyLineColorInfo(device.ColorDefinition);
            return data;
        }

        /// <summary>
        /// ControlWindowViewModel と同じく、表示を準備して (Initialize) 始発駅に戻した (Reset) モデルを作成します。
        /// </summary>
        internal static NextStationModel CreateModel(ExecutionData data)
        {
            var model = new NextStationModel(data);
            model.Initialize();
            model.Reset();
            return model;
        }

        /// <summary>
        /// Uses the default five-station line and a new device setting.
        /// </summary>
        internal static NextStationModel CreateModel(Route route)
        {
            return CreateModel(CreateData(route));
        }
    }
}
