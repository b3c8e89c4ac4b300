using System;

namespace PelveDor.NextStation
{
	/// <summary>
	/// 種別 (直通時の行先表示) の種類を表します。
	/// </summary>
	public enum DestinationTypes : byte
	{
		/// <summary>
		/// LAミニ旧シリーズ以降のスタイルです。
		/// </summary>
		Terminal = 0,

		/// <summary>
		/// LAミニ新・LAプロ旧シリーズのスタイルです。
		/// </summary>
		Direction = 1,
	}

	/// <summary>
	/// 方向向きを表します。
	/// </summary>
	public enum Direction : byte
	{
		/// <summary>
		/// アスタリスクの通りの向きです。
		/// <list type="bullet">
		/// <item>駅リストの場合: 小さい番号から大きい番号</item>
		/// <item>列車リストの場合: 駅リストの始端側に対して終端側</item>
		/// </list>
		/// </summary>
		Forward = 0,

		/// <summary>
		/// アスタリスクと逆方向です。
		/// <list type="bullet">
		/// <item>駅リストの場合: 大きい番号から小さい番号</item>
		/// <item>列車リストの場合: 駅リストの終端側に対して始端側</item>
		/// </list>
		/// </summary>
		Opposite = 1,
	}

	/// <summary>
	/// 表示する情報の言語を表します。
	/// </summary>
	public enum Language : byte
	{
		/// <summary>
		/// 漢字テキストです。
		/// </summary>
		Kanji = 0,

		/// <summary>
		/// 平仮名テキストです。
		/// </summary>
		Hiragana = 1,

		/// <summary>
		/// English です。
		/// </summary>
		English = 2,
	}

	/// <summary>
	/// 路線アイコン・色表示用の列車の種別を表します。
	/// </summary>
	public enum LineIconKey : byte
	{
		/// <summary>
		/// 路線カラーであることを示します。
		/// </summary>
		LineColor = 0,

		/// <summary>
		/// 特に指定のない列車のアイコンを指定します。
		/// </summary>
		TrainIcon = 1,

		/// <summary>
		/// 地下鉄列車を示します。
		/// </summary>
		Subway = 2,

		/// <summary>
		/// E5系新幹線を示します。
		/// </summary>
		ShinkansenE5 = 3,

		/// <summary>
		/// 700系新幹線を示します。
		/// </summary>
		Shinkansen700 = 4,

		/// <summary>
		/// モノレールを示します。
		/// </summary>
		Monorail = 5,

		/// <summary>
		/// ゆりかもめを示します。
		/// </summary>
		Yurikamome = 6,

		/// <summary>
		/// ユーザー定義1を示します。
		/// </summary>
		UserDef1 = 7,

		/// <summary>
		/// ユーザー定義2を示します。
		/// </summary>
		UserDef2 = 8,

		/// <summary>
		/// ユーザー定義3を示します。
		/// </summary>
		UserDef3 = 9,

		/// <summary>
		/// ユーザー定義4を示します
		/// </summary>
		UserDef4 = 10,

		/// <summary>
		/// ユーザー定義5を示します。
		/// </summary>
		UserDef5 = 11,
	}

	/// <summary>
	/// 乗り換え案内で表示する対象を表します。
	/// </summary>
	[Flags]
	public enum TransferDisplayTargetLanguage : byte
    {
		/// <summary>
		/// 漢字を表示対象とします。
		/// </summary>
		Kanji = 1 << 0,

		/// <summary>
		/// 平仮名を表示対象とします。
		/// </summary>
		Hiragana = 1 << 1,

		/// <summary>
		/// 日本語を表示対象とします。
		/// </summary>
		Japanese = Kanji | Hiragana,

		/// <summary>
		/// 英語を表示対象とします。
		/// </summary>
		English = 1 << 2,

		/// <summary>
		/// 全ての言語が表示対象であることを表します。
		/// </summary>
		All = Japanese | English,
    }

	/// <summary>
	/// 駅状態の区分を表します。
	/// </summary>
	public enum StationState : byte
    {
		/// <summary>
		/// すべての駅を表示していることを表します。<br/>
		/// <see cref="Current"/> の値でソートしたときに、<see cref="Default"/> の下に <see cref="Current"/> が、<see cref="Default"/> の上に他の駅状態が表示されます。
		/// </summary>
		Default = 0,

		/// <summary>
		/// 現在駅やひとつ先の駅を表示していることを表します。<br/>
		/// <see cref="Current"/> の値でソートしたときに、<see cref="Default"/> の下に <see cref="Current"/> が表示されます。
		/// </summary>
		Current = 1,

		/// <summary>
		/// 運転停車の区分を表示したいことを表します。<br/>
		/// <see cref="Current"/> のソートは <see cref="Current"/> を下、<see cref="Default"/> を上として扱います。
		/// </summary>
		Stop = 2,

		/// <summary>
		/// 通過の区分を表示したいことを表します。<br/>
		/// <see cref="Current"/> のソートは <see cref="Current"/> を下、<see cref="Default"/> を上として扱います。
		/// </summary>
		Pass = 3,
	}

	/// <summary>
	/// 路線図停車駅を表示する接続部の描画位置を表します。
	/// </summary>
	public enum ConnectorPos : byte
    {
		/// <summary>
		/// 接続部を枠の端に直接引き延ばして表示する描画位置です。
		/// </summary>
		Front = 0,

		/// <summary>
		/// 接続部へ引き延ばす際に枠の端と接続部の間に間隔を空けて表示する描画位置です。
		/// </summary>
		MiddleFront = 1,

		/// <summary>
		/// 接続部を枠の中心部に引き延ばして表示する描画位置です。
		/// </summary>
		Center = 2,

		/// <summary>
		/// 接続部へ引き延ばす際に枠の終端と接続部の間に間隔を空けて表示する描画位置です。
		/// </summary>
		MiddleBack = 3,

		/// <summary>
		/// 接続部を枠の終端側に引き延ばして表示する描画位置です。
		/// </summary>
		Back = 4,
    }

	/// <summary>
	/// 乗り換え路線情報が更新されたときにどのように扱うかを表します。
	/// </summary>
	[Flags]
	public enum TransferUsingType : byte
	{
		/// <summary>
		/// 始点を表します。
		/// </summary>
		Origin = 1 << 0,

		/// <summary>
		/// 終点を表します。
		/// </summary>
		Terminal = 1 << 1,

		/// <summary>
		/// 途中を表します。
		/// </summary>
		Intermediate = 1 << 2,

		/// <summary>
		/// 乗り換え情報の始点に対してのみ使用することを示す値です。
		/// </summary>
		OriginOnly = Origin,

		/// <summary>
		/// 乗り換え情報の終点に対してのみ使用することを示す値です。
		/// </summary>
		TerminalOnly = Terminal,

		/// <summary>
		/// 乗り換え情報の途中に対してのみ使用することを示す値です。
		/// </summary>
		IntermediateOnly = Intermediate,

		/// <summary>
		/// 乗り換え情報の始点を除いた値を表します。
		/// </summary>
		ExceptOrigin = Intermediate | Terminal,

		/// <summary>
		/// 乗り換え情報の終点を除いた値を表します。
		/// </summary>
		ExceptTerminal = Origin | Intermediate,

		/// <summary>
		/// 乗り換え情報の途中を除いた値を表します。
		/// </summary>
		ExceptIntermediate = Origin | Terminal,

		/// <summary>
		/// 乗り換え情報の全ての場所に対して使用することを示す値です。
		/// </summary>
		Always = Origin | Terminal | Intermediate,
	}

	/// <summary>
	/// 乗り換え路線を表示する状態を表します。
	/// </summary>
	public enum TransferLineType : byte
    {
		/// <summary>
		/// 通常の状態で表示すべきことを表します。
		/// </summary>
		Default = 0,

		/// <summary>
		/// 現在の駅であり、少なくとも始発駅として扱うとき、前方停車駅 (映像逆転時は後方停車駅) として扱うとき、及び終着駅として扱うときに、
		/// 表示を変更することを推奨します。
		/// </summary>
		Current = 1,

		/// <summary>
		/// 停車駅であり、始発駅または後方停車駅 (映像逆転時は前方停車駅) として扱うとき、あるいは終着駅として扱うときに、
		/// 表示を変更することを推奨します。
		/// </summary>
		Stop = 2,

		/// <summary>
		/// 通過駅であることを表します。
		/// </summary>
		Pass = 3,
	}

	/// <summary>
	/// 列車の運行状態を表します。
	/// </summary>
	public enum TrainState : byte
    {
		/// <summary>
		/// 走行中を表します。
		/// </summary>
		Running = 0,
		/// <summary>
		/// 到着直前であることを表します。
		/// </summary>
		Arriving = 1,
		/// <summary>
		/// 停車中であることを表します。
		/// </summary>
		Stopping = 2,
		/// <summary>
		/// 発車直後であることを表します。
		/// </summary>
		Departing = 3,
	}

	/// <summary>
	/// 列車の情報を列車番号毎にまとめる方法を表します。
	/// </summary>
	public enum OperationState
	{
		/// <summary>
		/// 開始、折返し、終点でそれぞれ異なる情報として扱います。
		/// </summary>
		Sequencial,

		/// <summary>
		/// 列車番号毎に開始、折返し、終点を区別せず情報を扱います。
		/// </summary>
		BeforeLoop,

		/// <summary>
		/// 列車番号毎に開始、折返し、終点を区別せず、折返しを行った列車の分まで情報を扱います。
		/// </summary>
		Loop,
	}

	/// <summary>
	/// 列車の折返し情報の使用方法を表します。
	/// </summary>
	public enum RouteUsingType : byte
	{
		/// <summary>
		/// 折返し情報を常に使用することを表します。
		/// </summary>
		Always,
		/// <summary>
		/// 折返し情報を最後の折返しに対してのみ使用することを表します。
		/// </summary>
		LastLoopOnly,
		/// <summary>
		/// 折返し情報を最後の折返し以外に使用することを表します。
		/// </summary>
		ExceptLastLoop,
	}

	/// <summary>
	/// 処理の終了後に行う動作を表します。
	/// </summary>
	public enum AfterTerminationAction : byte
    {
		/// <summary>
		/// 何もしません。
		/// </summary>
		Nothing,
		/// <summary>
		/// 処理を再起動します。
		/// </summary>
		Restart,
		/// <summary>
		/// 次に実施する処理を行います。
		/// </summary>
		Next,
		/// <summary>
		/// 処理が終わったらウィンドウを閉じます。
		/// </summary>
		CloseWindow,
	}

	/// <summary>
	/// 映像の設定を選択します。
	/// </summary>
	public enum OptionalAreaMode : byte
    {
		/// <summary>
		/// 詳細方向案内の路線図を描画します。
		/// </summary>
		DetailedRouteMap,

		/// <summary>
		/// 方向案内の路線図を描画します。
		/// </summary>
		RouteMap,

		/// <summary>
		/// 方向案内のエリアマップを描画します。
		/// </summary>
		AreaMap,

		/// <summary>
		/// 列車走行位置案内を描画します。
		/// </summary>
		TrainInformation,

		/// <summary>
		/// 乗り換え案内を描画します。
		/// </summary>
		Transfers,

		/// <summary>
		/// 番線図を描画します。
		/// </summary>
		Platform,

		/// <summary>
		/// 開閉予告 (LAミニ及びLAプロ新シリーズ) を描画します。
		/// </summary>
		Door,

		/// <summary>
		/// 注意喚起を描画します。
		/// </summary>
		Alert,

		/// <summary>
		/// 優先席注意を描画します。
		/// </summary>
		PrioritySeat,

		/// <summary>
		/// 携帯電話利用マナー呼びかけを描画します。
		/// </summary>
		MobilePhone,
	}

	/// <summary>
	/// 番線図の設備のアイコン指定を表します。
	/// </summary>
	public enum PlatformObjectKey : byte
    {
		/// <summary>
		/// 方向が指定されていない階段である事を指します。
		/// </summary>
		Stairs = 0,

		/// <summary>
		/// 上り階段であることを指します。
		/// </summary>
		UpStairs = 1,

		/// <summary>
		/// 下り階段であることを指します。
		/// </summary>
		DownStairs = 2,

		/// <summary>
		/// 方向が指定されていないエスカレーターであることを指します。
		/// </summary>
		Escalator = 3,

		/// <summary>
		/// 上りエスカレーターであることを指します。
		/// </summary>
		UpEscalator = 4,

		/// <summary>
		/// 下りエスカレーターであることを指します。
		/// </summary>
		DownEscalator = 5,

		/// <summary>
		/// 方向が指定されていないエレベーターを指します。
		/// </summary>
		Elevator = 6,

		/// <summary>
		/// 上りエレベーターを指します。
		/// </summary>
		UpElevator = 7,

		/// <summary>
		/// 下りエレベーターを指します。
		/// </summary>
		DownElevator = 8,

		/// <summary>
		/// ユーザー定義のアイコンの 1 つ目を指します。
		/// </summary>
		UserDef1 = 9,

		/// <summary>
		/// ユーザー定義のアイコンの 2 つ目を指します。
		/// </summary>
		UserDef2 = 10,

		/// <summary>
		/// ユーザー定義のアイコンの 3 つ目を指します。
		/// </summary>
		UserDef3 = 11,

		/// <summary>
		/// ユーザー定義のアイコンの 4 つ目を指します。
		/// </summary>
		UserDef4 = 12,

		/// <summary>
		/// ユーザー定義のアイコンの 5 つ目を指します。
		/// </summary>
		UserDef5 = 13,
	}

	/// <summary>
	/// ホーム上での出口の端の位置を表します。
	/// </summary>
	public enum ExitEndPos : byte
    {
		/// <summary>
		/// ホームの終端であることを表します。
		/// </summary>
		Border = 0,

		/// <summary>
		/// ホームの先端側から1つ目の列車のドアの位置であることを表します。
		/// </summary>
		Front = 1,

		/// <summary>
		/// ホームの先端側から2つ目または中央に位置する列車のドアの位置であることを表します。
		/// </summary>
		Center = 2,

		/// <summary>
		/// ホームの先端側から3つ目または最終の列車のドアの位置であることを表します。
		/// </summary>
		Back = 3,
	}

	/// <summary>
	/// 番線図の設備の方向指定を表します。
	/// </summary>
	public enum PlatformObjectDirection : byte
    {
		/// <summary>
		/// 階段やエスカレーターなど、方向指定が必要な設備でないことを表します。
		/// </summary>
		None = 0,

		/// <summary>
		/// アスタリスクと同様の方向を表します。
		/// </summary>
		Forward = 1,

		/// <summary>
		/// アスタリスクと逆方向を表します。
		/// </summary>
		Opposite = 2,
	}

	/// <summary>
	/// 番線図の設備のホーム上の位置を表します。
	/// </summary>
	public enum PlatformObjectPos : byte
    {
		/// <summary>
		/// ホームの終端であることを表します。
		/// </summary>
		Border = 0,

		/// <summary>
		/// ホームの先端側から1つ目の列車のドアの位置であることを表します。
		/// </summary>
		Front = 1,

		/// <summary>
		/// ホームの先端側から2つ目または中央に位置する列車のドアの位置であることを表します。
		/// </summary>
		Center = 2,

		/// <summary>
		/// ホームの先端側から3つ目または最終の列車のドアの位置であることを表します。
		/// </summary>
		Back = 3,
	}

	/// <summary>
	/// 情報を表示する対象方向を表します。
	/// </summary>
	[Flags]
	public enum TargetDirection : byte
	{
		/// <summary>
		/// アスタリスクと同様の方向を示します。
		/// </summary>
		Forward = 1,

		/// <summary>
		/// アスタリスクと逆方向を示します。
		/// </summary>
		Opposite = 2,

		/// <summary>
		/// 両方向を示します。
		/// </summary>
		Both = Forward | Opposite,
	}
}
