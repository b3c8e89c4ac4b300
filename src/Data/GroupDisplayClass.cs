using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Windows.Shapes;

namespace PelveDor.NextStation.Data
{
	public class TransferLineDisplayGroup
	{
		/// <summary>
		/// 方向
		/// </summary>
		[XmlAttribute]
		public Orientation Orientation { get; set; }
		/// <summary>
		/// Gridの行数
		/// </summary>
		[XmlAttribute]
		public int Rows { get; set; }
		/// <summary>
		/// Gridの列数
		/// </summary>
		[XmlAttribute]
		public int Columns { get; set; }
		/// <summary>
		/// 配置する行
		/// </summary>
		[XmlAttribute]
		public int Row { get; set; }
		/// <summary>
		/// 配置する列
		/// </summary>
		[XmlAttribute]
		public int Column { get; set; }
		/// <summary>
		/// 配置する行数
		/// </summary>
		[XmlAttribute]
		public int RowSpan { get; set; }
		/// <summary>
		/// 配置する列数
		/// </summary>
		[XmlAttribute]
		public int ColumnSpan { get; set; }
		/// <summary>
		/// 系統グループのリスト
		/// </summary>
		[XmlArrayItem("LineGroup")]
		public List<TransferLineDisplayGroup> Groups { get; set; }
		/// <summary>
		/// 系統のリスト
		/// </summary>
		[XmlArrayItem("Line")]
		public List<TransferLineDisplay> Lines { get; set; }
		/// <summary>
		/// Spans default to 1 so that a group whose XML leaves out RowSpan or ColumnSpan still
		/// covers one cell.
		/// </summary>
		public TransferLineDisplayGroup()
		{
			// Lists start empty, so code reading a group never meets null here unless the XML sets
			// them so.
			this.Groups = new List<TransferLineDisplayGroup>();
			this.Lines = new List<TransferLineDisplay>();
			this.RowSpan = 1;
			this.ColumnSpan = 1;
		}
	}
	/// <summary>
	/// One transfer line entry in a group grid, placed by row, column and spans.
	/// </summary>
	public class TransferLineDisplay
	{
		/// <summary>
		/// 系統情報
		/// </summary>
		[XmlAttribute]
		public byte Ref;
		/// <summary>
		/// 配置する行
		/// </summary>
		[XmlAttribute]
		public int Row { get; set; }
		/// <summary>
		/// 配置する列
		/// </summary>
		[XmlAttribute]
		public int Column { get; set; }
		/// <summary>
		/// 配置する行数
		/// </summary>
		[XmlAttribute]
		public int RowSpan { get; set; }
		/// <summary>
		/// 配置する列数
		/// </summary>
		[XmlAttribute]
		public int ColumnSpan { get; set; }
		/// <summary>
		/// 系統表示情報
		/// </summary>
		[XmlIgnore]
		public TransferLine LineInfo { get; set; }
	}

}
