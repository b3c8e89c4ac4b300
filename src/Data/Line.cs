/*
 * Models a line as XML-loaded station and branch lists and joins them with data from the device
 * setting. ApplyAdditionalStationInfo copies aliases, platform update info and transfer displays
 * onto stations by index. It also resolves each transfer display line to a copy of an entry in the
 * station's Transfer element. ApplyLineColorInfo numbers the branches in list order, gives each
 * one a colour index, and registers it on the stations at both of its ends; the station's
 * line-start, line-end and junction flags read these registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using PelveDor.NextStation;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 路線情報を表します。
    /// </summary>
    [XmlRoot("Line", Namespace = "http://pelvedor.com/xml/schema/NextStation/Line")]
    public class Line
    {
        [System.Xml.Serialization.XmlArrayItem("BranchDefinition")]
        public List<BranchDefinition> BranchDefinitions { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Station")]
        public List<StationInfo> Stations { get; set; }

        internal void ApplyAdditionalStationInfo(IEnumerable<AdditionalStationInfo> additionalStationInfos)
        {
            // The delegate is declared before it is assigned so that the lambda can call itself
            // for nested groups.
            Action<TransferDisplayGroup, Transfer> setTransferLineGroup = null;
            setTransferLineGroup = (group, transfer) =>
            {
                if (transfer == null) return;   // TransferElementが省略されている
                // Only groups without sub-groups have their lines resolved; a group that has
                // sub-groups recurses into them, and its own Lines are left untouched.
                if (group.Groups.Count == 0)
                {
                    // Display lines whose Ref is past the end of transfer.Lines are skipped and
                    // keep a null LineInfo; with three transfer lines, Ref 3 is skipped. Each
                    // resolved line gets its own copy, so ApplyAlias acts on that copy and not on
                    // the entry in transfer.Lines; the Icons list is still shared.
                    foreach (var l in group.Lines.Where(ln => ln.Ref < transfer.Lines.Count))
                    {
                        l.LineInfo = TransferLine.Copy(transfer.Lines[l.Ref]);
                        l.LineInfo.ApplyAlias(l.Alias);
                    }
                }
                else
                {
                    foreach (TransferDisplayGroup x in group.Groups) setTransferLineGroup(x, transfer);
                }
            };

            foreach (AdditionalStationInfo info in additionalStationInfos)
            {
                // Entries whose station index is out of range are ignored rather than reported as
                // errors.
                if (info.Ref >= Stations.Count) continue;
                // Aliases and transfer display definitions are assigned by reference, replacing
                // whatever the station held before.
                Stations[info.Ref].Aliases = info.Aliases;
                Stations[info.Ref].TransferDisplayDefinitions = info.TransferDisplayDefinitions;
                foreach (AdditionalPlatformInfo p in info.PlatformInfos)
                {
                    if (p.Ref < Stations[info.Ref].Platforms.Count)
                        Stations[info.Ref].Platforms[p.Ref].UpdateInfo = p.UpdateInfo;
                }
                // Every display group of every definition is resolved against the same Transfer
                // element of the station; if that element is null, nothing is resolved.
                foreach (var d in info.TransferDisplayDefinitions)
                    foreach (TransferDisplayGroup g in d.TransferDisplays)
                        setTransferLineGroup(g, Stations[info.Ref].Transfer);
            }
        }

        internal void ApplyLineColorInfo(ColorDefinition colorDefinition)
        {
            // Indices start at 0 and follow the order of BranchDefinitions, so the n-th branch in
            // the list gets index n-1.
            byte branchIndex = 0;
            foreach (BranchDefinition b in BranchDefinitions)
            {
                // Each branch is checked before it is changed, but branches earlier in the list
                // have already been attached to stations when a later one fails.
                if (b.UpstreamEnd >= Stations.Count || b.DownstreamEnd >= Stations.Count)
                    throw new Exception("UpstreamEnd属性およびDownstreamEnd属性は、駅リストの範囲内の値である必要があります。");
                b.Index = branchIndex;
                b.LineColorIndex = colorDefinition.LineColorDefinition.GetColorIndex(branchIndex);
                branchIndex++;
                // A branch with UpstreamEnd 0 and DownstreamEnd 5 goes into DownstreamBranches of
                // station 0 and UpstreamBranches of station 5. With no other branches, station 0
                // then reads as a line start and station 5 as a line end.
                Stations[b.UpstreamEnd].DownstreamBranches.Add(b);
                Stations[b.DownstreamEnd].UpstreamBranches.Add(b);
            }
        }
    }

    /// <summary>
    /// 乗車列車が乗務する路線の上下の列車が発着する端点から、他方の端点に達するまでの経路を表します。
    /// </summary>
    public class BranchDefinition
    {
        /// <summary>経路名を表す文字列を取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Title { get; set; }

        /// <summary>分岐方面を含む複数の経路が選択肢となった場合に選択される優先度であって、大きい数がより高い優先度を表す値を取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public byte Priority { get; set; }

        /// <summary>この経路の上り方面側の端点に配置されている駅のインデックスを取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public ushort UpstreamEnd { get; set; }

        /// <summary>この経路の下り方面側の端点に配置されている駅のインデックスを取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public ushort DownstreamEnd { get; set; }

        /// <summary>
        /// Set by ApplyLineColorInfo from the branch's list position and matched by
        /// Branches.SetActiveBranch.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        internal byte Index { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        internal byte LineColorIndex { get; set; }
    }

    /// <summary>
    /// 有効となっている経路を表現するBranchDefinitionのコレクションを表します。
    /// </summary>
    public class Branches : List<BranchDefinition>
    {
        private BranchDefinition activeBranch;

        /// <summary>この駅および端点である駅に乗降するにあたって選択されている経路定義を取得または設定します。</summary>
        public BranchDefinition ActiveBranch
        {
            get { return activeBranch; }
            // Assigning null falls back to the branch with the highest Priority. OrderByDescending
            // is stable, so among equal priorities the earliest branch in the list wins, and an
            // empty collection yields null.
            set { activeBranch = value ?? this.OrderByDescending(d => d.Priority).FirstOrDefault(); }
        }

        internal void SetActiveBranch(byte branchIndex)
        {
            // When no branch has the given index, null is assigned and the priority fallback above
            // picks the branch.
            ActiveBranch = this.FirstOrDefault(b => b.Index == branchIndex);
        }
    }
}
