/*
 * Turns parsed JSON (nested dictionaries, lists, boxed Int64, double and string values) into a
 * reusable layout of items, then applies that layout to a data object to produce grouped bet
 * coefficients. The constructor reads item descriptors, group titles and a visual-group map once.
 * Template.FillByData then asks each TemplateItem in turn to build a BetCoefficient, and each item
 * builds its label from its ItemLabelPart entries. Items and label parts resolve "block.property"
 * paths against the data object. The static VisualGroupsData table is shared by all templates and
 * must already hold a group id when a template is built, or items using that id lose it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    public class Template
    {
        #region Properties

        public static long ntime { get; set; }

        public static bool IsUpdating { get; set; }
        public long Id;
        /// <summary>
        /// List order matters: FillByData walks items in this order and puts consecutive items with
        /// the same GroupKey into one container.
        /// </summary>
        public List<TemplateItem> Items = new List<TemplateItem>();
        /// <summary>
        /// Maps a group key to its display title; it is read only when FillByData opens a new
        /// container.
        /// </summary>
        public Dictionary<string, string> GroupNames = new Dictionary<string, string>();
        /// <summary>
        /// Maps each key parsed from jsonSports to its list of ids; after construction it is never
        /// empty, because of the fallback entry under key 0.
        /// </summary>
        public Dictionary<long, List<long>> VisualGroupsDictionary { get; protected set; }

        /// <summary>
        /// Shared by every template and consulted only in the constructor; an item whose Group id
        /// is missing here gets Int64.MaxValue instead.
        /// </summary>
        public static Dictionary<long, VisualGroup> VisualGroupsData { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Creating the table here keeps the ContainsKey lookup in the instance constructor from
        /// hitting null before anything fills it.
        /// </summary>
        static Template()
        {
            VisualGroupsData = new Dictionary<long, VisualGroup>();
        }

        /// <summary>
        /// Any argument may be null, and its part is then skipped; an item or group title that
        /// fails to parse is not logged, but a bad jsonSports entry is logged and skipped.
        /// </summary>
        public Template(long id, List<object> jsonItems, Dictionary<string, object> jsonGroups, Dictionary<string, object> jsonSports)
        {
            Id = id;
            VisualGroupsDictionary = new Dictionary<long, List<long>>();

            if (jsonSports != null)
            {
                foreach (var el in jsonSports)
                {
                    try
                    {
                        var vGidsList = new List<long>();
                        // An empty key maps to 0 and "12" maps to 12; a non-numeric key throws
                        // FormatException, which the catch below handles.
                        var vGid = el.Key != "" ? long.Parse(el.Key) : 0;
                        // Each id is unboxed as long, so an id boxed as double throws
                        // InvalidCastException, and a value that is not a List<object> makes the
                        // loop throw; both land in the catch.
                        foreach (var gid in (el.Value as List<object>))
                        {
                            vGidsList.Add((long) gid);
                        }

                        // Keys that collide after parsing, such as "" and "0" (both 0), keep the
                        // first entry and drop the later one silently.
                        if (!VisualGroupsDictionary.ContainsKey(vGid))
                        {
                            VisualGroupsDictionary.Add(vGid, vGidsList);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs and moves on, so one malformed entry drops only itself and the rest
                        // of jsonSports is still read.
                        Logging.Error("Error on template parsing for template with id:{0} _ex:{1}", id, ex.Message);
                    }
                }
            }
            if (VisualGroupsDictionary.Count < 1)
            {
                // Fallback so consumers always find at least one entry when jsonSports is null,
                // empty or fully malformed.
                VisualGroupsDictionary.Add(0, new List<long>() { 8 });
            }

            if (jsonItems != null)
            {
                foreach (var el in jsonItems)
                {
                    var item = new TemplateItem();
                    Items.Add(item);
                    // Order is set after Add, so it is the 1-based position in jsonItems: the
                    // first item gets 1, the third gets 3.
                    item.Order = Items.Count;

                    #region ValuePath

                    if ((el as Dictionary<string, object>).ContainsKey("ID"))
                    {
                        if ((el as Dictionary<string, object>)["ID"] is string)
                        {
                            // ValuePath later tells TemplateItem.FillByData where the coefficient
                            // value lives in the data object.
                            item.ValuePath = Convert.ToString((el as Dictionary<string, object>)["ID"]);
                            string[] vpParts;
                            vpParts = item.ValuePath.Split('.');
                            // "Odds.Win" gives GroupKey "Odds"; a path without a dot leaves
                            // GroupKey null, so a label tag further down may still set it.
                            if (vpParts.Length > 1)
                            {
                                item.GroupKey = vpParts[0];
                            }
                        }
                    }

                    #endregion

                    #region Width

                    if ((el as Dictionary<string, object>).ContainsKey("Width"))
                    {
                        // JSON numbers may arrive boxed as double or Int64, and both are accepted;
                        // any other type leaves Width at 0.
                        if ((el as Dictionary<string, object>)["Width"] is double
                            || (el as Dictionary<string, object>)["Width"] is Int64)
                        {
                            item.Width = Convert.ToSingle((el as Dictionary<string, object>)["Width"]);
                        }
                    }

                    #endregion

                    #region IsHead

                    if ((el as Dictionary<string, object>).ContainsKey("IsH"))
                    {
                        // Only an Int64 equal to exactly 1 marks a head item; 0, 2 or a double
                        // leave IsHead false.
                        if ((el as Dictionary<string, object>)["IsH"] is Int64)
                        {
                            item.IsHead = (Int64)(el as Dictionary<string, object>)["IsH"] == 1;
                        }
                    }

                    #endregion

                    #region VisualGroupId

                    if ((el as Dictionary<string, object>).ContainsKey("Group")
                        && (el as Dictionary<string, object>)["Group"] is Int64)
                    {
                        long vGid = (Int64) (el as Dictionary<string, object>)["Group"];
                        // Int64.MaxValue marks an unknown visual group, both for ids absent from
                        // the shared table and for a missing or non-Int64 Group.
                        item.VisualGroupId = VisualGroupsData.ContainsKey(vGid) ? vGid : Int64.MaxValue;
                    }
                    else
                    {
                        item.VisualGroupId = Int64.MaxValue;
                    }

                    #endregion

                    #region Label

                    if ((el as Dictionary<string, object>).ContainsKey("Text"))
                    {
                        if ((el as Dictionary<string, object>)["Text"] is List<object>)
                        {
                            // Label parts keep the order of the Text list, and
                            // TemplateItem.FillByData concatenates them in that order.
                            foreach (var labelPartElement in
                                ((el as Dictionary<string, object>)["Text"] as List<object>))
                            {
                                var labelPart = new TemplateItem.ItemLabelPart();
                                item.Label.Add(labelPart);
                                // The NT value becomes the text put before the resolved tag.
                                if ((labelPartElement as Dictionary<string, object>).ContainsKey("NT"))
                                {
                                    if ((labelPartElement as Dictionary<string, object>)["NT"] is string)
                                    {
                                        labelPart.Prefix = Convert.ToString(
                                            (labelPartElement as Dictionary<string, object>)["NT"]);
                                    }
                                }
                                // The Suffix value becomes the text appended after the resolved
                                // tag.
                                if ((labelPartElement as Dictionary<string, object>).ContainsKey("Suffix"))
                                {
                                    if ((labelPartElement as Dictionary<string, object>)["Suffix"] is string)
                                    {
                                        labelPart.Postfix = Convert.ToString(
                                            (labelPartElement as Dictionary<string, object>)["Suffix"]);
                                    }
                                }
                                if ((labelPartElement as Dictionary<string, object>).ContainsKey("RT"))
                                {
                                    if ((labelPartElement as Dictionary<string, object>)["RT"] is string)
                                    {
                                        labelPart.Tag = Convert.ToString(
                                            (labelPartElement as Dictionary<string, object>)["RT"]);
                                        // Only fills GroupKey when ID gave none, so the first
                                        // dotted RT tag wins: tags "Team.Name" then "Score.Home"
                                        // give GroupKey "Team".
                                        if ((item.GroupKey == null) || (item.GroupKey == ""))
                                        {
                                            string[] vpParts;
                                            vpParts = labelPart.Tag.Split('.');
                                            if (vpParts.Length > 1)
                                            {
                                                item.GroupKey = vpParts[0];
                                            }
                                        }
                                    }
                                }
                                if ((labelPartElement as Dictionary<string, object>).ContainsKey("ISF"))
                                {
                                    if ((labelPartElement as Dictionary<string, object>)["ISF"] is Int64)
                                    {
                                        // A part marked this way turns positive numbers into
                                        // "+"-prefixed text and makes the whole item count as
                                        // Fora.
                                        labelPart.isFora = ((Int64)(labelPartElement as Dictionary<string, object>)["ISF"]) == 1;
                                    }
                                }
                            }
                        }
                    }

                    #endregion
                }
            }

            if (jsonGroups != null)
            {
                foreach (var el in jsonGroups)
                {
                    // Keys come from a dictionary, so Add cannot collide on a fresh template;
                    // Convert.ToString turns a null value into an empty string.
                    GroupNames.Add(el.Key, Convert.ToString(el.Value));
                }
            }
        }

        /// <summary>
        /// Returns containers in the order they were opened, each holding the non-head coefficients
        /// of one run of same-key items; groupsId is the fallback IdBet and the id of every
        /// container.
        /// </summary>
        public List<BetsGroup> FillByData(long groupsId, Dictionary<string, object> jsonObjectBlocks)
        {
            var res = new List<BetsGroup>();
            BetsGroup blocksContainer = null;
            // Starts at -1 so the first item that yields a coefficient gets 0; items returning
            // null do not advance it.
            int order=-1;
            foreach (var templateItem in Items)
            {
                var coef = templateItem.FillByData(jsonObjectBlocks);
                if (coef != null)
                {
                    order++;
                    // A coefficient whose data block carried no Int64 IdBet inherits the id passed
                    // in for the whole call.
                    if (coef.IdBet == null)
                    {
                        coef.IdBet = groupsId;
                    }

                    // A new container opens whenever the key changes from the previous successful
                    // item, so keys A, A, B, A give three containers: A, B and A again.
                    if ((blocksContainer == null) || ((blocksContainer.Key != templateItem.GroupKey)))
                    {
                        // The title comes from GroupNames when the key is known there, otherwise
                        // the head item's coefficient Name, otherwise an empty string.
                        blocksContainer = new BetsGroup(
                            groupsId,
                            templateItem.GroupKey != null && GroupNames.ContainsKey(templateItem.GroupKey)
                                ? GroupNames[templateItem.GroupKey]
                                : (templateItem.IsHead ? coef.Name : ""), templateItem.GroupKey, null);
                        blocksContainer.VisualGroupId = templateItem.VisualGroupId;
                        // The container takes the running order of the item that opened it, so
                        // containers are numbered in creation order.
                        blocksContainer.Order = order;
                        res.Add(blocksContainer);
                    }

                    if (templateItem.IsHead)
                    {
                        // A head item may open and name a container but is never stored in it, so
                        // a group can end up with no coefficients.
                        continue;
                    }
                    coef.Parent = blocksContainer;

                    // Links each coefficient to its container before storing it under its own Key.
                    blocksContainer.Coefficients.Add(coef.Key, coef);
                }
            }
            // Order values rise in creation order, so this sort keeps the sequence in which
            // containers were opened.
            return res.OrderBy((r) => r.Order).ToList();
        }


        #endregion


        #region Overrides

        public override string ToString()
        {
            return string.Format("{0} - {1}", Id, string.Join("; ", Items));
        }

        #endregion

        #region C-like structures

        /// <summary>
        /// One template column or cell: where its value lives, how its label is built, and which
        /// group it belongs to.
        /// </summary>
        public class TemplateItem
        {
            #region Properties

            public float Width;
            public int Order;
            public List<ItemLabelPart> Label;
            public string ValuePath;
            public string GroupKey;
            public bool IsHead;
            /// <summary>
            /// Int64.MaxValue here means the Group id was missing or absent from VisualGroupsData
            /// when the template was built.
            /// </summary>
            public long VisualGroupId;

            #endregion

            #region Overrides

            /// <summary>
            /// Gives a debugging view such as "L: Home[Team.Name] + X de Odds.Win", built from the
            /// parts' own ToString.
            /// </summary>
            public override string ToString()
            {
                return string.Format("L: {0} de {1}", string.Join(" + ", this.Label),
                                     this.ValuePath);
            }

            #endregion

            public TemplateItem()
            {
                Label = new List<ItemLabelPart>();
            }


            /// <summary>
            /// Returns null when the label comes out empty or the value path cannot be resolved;
            /// otherwise it fills a coefficient from the data object, with defaults 0, -1 and null
            /// for anything the data lacks.
            /// </summary>
            public BetCoefficient FillByData(Dictionary<string, object> jsonObject)
            {
                string label = "";
                string blockName = "";
                string name = "";
                double dvalue = 0;
                double? lv1 = null;
                double? lv2 = null;
                double? lvalue = null;
                double? labelValue = null;
                double? labelNumericResult = null;
                long timeTicks = 0;
                long? idBet = null;
                bool isSpecialValue = false;
                bool isFora = false;
                long coefId = -1;
                var vt = BetCoefficient.ValueType.Common;
                // Builds the label from all parts in order, and any part flagged as Fora marks the
                // whole item as Fora.
                foreach (var labelPart in Label)
                {
                    if (labelPart.isFora)
                    {
                        isFora = true;
                    }
                    var part = labelPart.FillByData(jsonObject, out labelNumericResult);
                    if (part == null)
                    {
                        // A null part drops the text gathered so far; because += on a null string
                        // starts afresh, only parts after the last failing one remain.
                        label = null;
                    }
                    else
                    {
                        if (labelNumericResult != null)
                        {
                            // When several parts are numeric, the last one's number is kept as
                            // LabelValue.
                            labelValue = labelNumericResult;
                        }
                        label += part;
                    }
                }
                // An empty label means the item has nothing to show, so no coefficient is made for
                // it.
                if (string.IsNullOrEmpty(label))
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(ValuePath))
                {
                    var vpParts = ValuePath.Split('.');
                    // A path without a dot, such as "Win", cannot be resolved, so the item yields
                    // nothing.
                    if (vpParts.Length <= 1)
                    {
                        return null;
                    }
                    blockName = vpParts[0];
                    var valueName = vpParts[1];
                    if (!jsonObject.ContainsKey(blockName))
                    {
                        return null;
                    }

                    // The block must exist and be a nested dictionary; a null or scalar block
                    // yields nothing.
                    if (
                        ((jsonObject[blockName] != null
                         && (jsonObject[blockName] is Dictionary<string, object>))))
                    {
                        var dic = (jsonObject[blockName] as Dictionary<string, object>);
                        // IdBet is read from the block itself, not from the value entry, and only
                        // when it is boxed as Int64.
                        if (dic.ContainsKey("IdBet"))
                        {
                            if (dic["IdBet"] is Int64)
                            {
                                idBet = (Int64)dic["IdBet"];
                            }
                        }
                        // The value entry must exist; if it is neither a dictionary nor a number,
                        // the coefficient is still built with value 0 and type Common.
                        if (dic.ContainsKey(valueName))
                        {
                            // A nested entry carries the full record: value, coefficient id,
                            // linked values, timestamp and special flag; the type stays Common.
                            if (dic[valueName] is Dictionary<string, object>)
                            {
                                var d3 = dic[valueName] as Dictionary<string, object>;
                                if (d3.ContainsKey("Openness"))
                                {
                                    if ((d3["Openness"] != null))
                                    {
                                        // Openness supplies the main value; a null or non-numeric
                                        // Openness leaves it at 0.
                                        if (d3["Openness"] is double
                                        || d3["Openness"] is Int64)
                                        dvalue = (Convert.ToDouble(d3["Openness"]));
                                    }
                                }
                                if (d3.ContainsKey("ID"))
                                {
                                    if (d3["ID"] is Int64)
                                    {
                                        // Coefficient id; it stays -1 when missing or not boxed as
                                        // Int64.
                                        coefId = (Int64)(d3["ID"]);
                                    }
                                }
                                if (d3.ContainsKey("LVAL"))
                                {
                                    if (d3["LVAL"] is double
                                        || d3["LVAL"] is Int64)
                                    {
                                        // LVAL, LVAL1 and LVAL2 each become an optional linked
                                        // value and stay null when missing or non-numeric.
                                        lvalue = Convert.ToDouble(d3["LVAL"]);
                                    }
                                }
                                if (d3.ContainsKey("LVAL1"))
                                {
                                    if (d3["LVAL1"] is double
                                        || d3["LVAL1"] is Int64)
                                    {
                                        lv1 = Convert.ToDouble(d3["LVAL1"]);
                                    }
                                }
                                if (d3.ContainsKey("LVAL2"))
                                {
                                    if (d3["LVAL2"] is double
                                        || d3["LVAL2"] is Int64)
                                    {
                                        lv2 = Convert.ToDouble(d3["LVAL2"]);
                                    }
                                }
                                if (d3.ContainsKey("TS"))
                                {
                                    // A TS that is missing or not an Int64 leaves timeTicks at 0,
                                    // with no shift applied.
                                    if (d3["TS"] is Int64)
                                    {
                                        timeTicks = (Int64)d3["TS"];
                                        // The server timestamp is shifted back by a fixed 10800
                                        // before storing; for example TS 1000000 becomes 989200.
                                        timeTicks -= 10800;
                                    }
                                }
                                if (d3.ContainsKey("ISSP"))
                                {
                                    if (d3["ISSP"] is Int64)
                                    {
                                        // Any nonzero ISSP sets IsDeleted on the coefficient, so 2
                                        // counts just like 1.
                                        isSpecialValue = (Int64)d3["ISSP"] !=0;
                                    }
                                }
                            }
                            else if (
                               ((dic[valueName] is double
                               || dic[valueName] is Int64)))
                            {
                                // A bare number is the value itself; its type is Fora when any
                                // label part was Fora, otherwise Total.
                                dvalue = (Convert.ToDouble(dic[valueName]));
                                if (isFora)
                                {
                                    vt = BetCoefficient.ValueType.Fora;
                                }
                                else
                                {
                                    vt = BetCoefficient.ValueType.Total;
                                }
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                    // A resolved coefficient is named by its full path, such as "Odds.Win".
                    name = ValuePath;
                }
                else
                {
                    // Without a path the coefficient is named by the item's 1-based Order, has
                    // value 0 and id -1, and its type is Team or Fora.
                    name = Order.ToString();
                    if (isFora)
                    {
                        vt = BetCoefficient.ValueType.Fora;
                    }
                    else
                    {
                        vt = BetCoefficient.ValueType.Team;
                    }
                }
                return new BetCoefficient(name, label, coefId, dvalue, timeTicks)
                    {
                        LinkedValue1 = lv1,
                        LinkedValue2 = lv2,
                        LinkedValue = lvalue,
                        IsDeleted = isSpecialValue,
                        IdBet = idBet,
                        CoefficientType = vt,
                        LabelValue = labelValue,
                        Order = Order
                    };
            }

            #region nested types

            /// <summary>
            /// One piece of an item's label: fixed text before and after, plus a tag that is either
            /// literal text or a "block.property" reference into the data.
            /// </summary>
            public class ItemLabelPart
            {
                public string Tag;
                public string Prefix;
                public string Postfix;
                public bool isFora;
                public override string ToString()
                {
                    // Shows the tag in brackets, for example "Home[Team.Name]!", so that the
                    // template layout is readable in logs.
                    string ret = "";
                    if (!string.IsNullOrEmpty(Prefix))
                        ret += Prefix;
                    if (!string.IsNullOrEmpty(Tag))
                        ret += "[" + Tag + "]";
                    if (!string.IsNullOrEmpty(Postfix))
                        ret += Postfix;
                    return ret;
                }
                /// <summary>
                /// Returns Prefix + resolved tag + Postfix, or null when a referenced value is
                /// missing or unusable; the number behind a numeric tag is returned through the out
                /// parameter.
                /// </summary>
                public string FillByData(Dictionary<string, object> jsonObject, out double? labelNumericValue)
                {
                    string ret = "";
                    labelNumericValue = null;
                    if (!string.IsNullOrEmpty(Prefix))
                    {
                        ret += Prefix;
                    }
                    if (!string.IsNullOrEmpty(Tag))
                    {
                        string value = "";
                        var parts = Tag.Split('.');

                        // A tag without a dot is copied unchanged, so "vs" stays "vs".
                        if (parts.Length <= 1)
                        {
                            value = Tag;
                        }
                        else
                        {
                            // Only the first two segments are used, so "A.B.C" reads property B of
                            // block A.
                            string block = parts[0];
                            string prop = parts[1];
                            // A missing block or a block that is not a dictionary makes the whole
                            // part fail, and the caller then drops the label text built so far.
                            if (!jsonObject.ContainsKey(block))
                            {
                                return null;
                            }
                            if (!(jsonObject[block] is Dictionary<string, object>))
                            {
                                return null;
                            }
                            Dictionary<string, object> propertys;
                            propertys = jsonObject[block] as Dictionary<string, object>;
                            if (propertys.ContainsKey(prop))
                            {
                                if (propertys[prop] is double || propertys[prop] is Int64)
                                {
                                    // Numbers are formatted with Convert.ToString, so the decimal
                                    // separator follows the current culture.
                                    var nvalue = Convert.ToDouble(propertys[prop]);
                                    labelNumericValue = nvalue;
                                    if (!isFora)
                                    {
                                        value = Convert.ToString(nvalue);
                                    }
                                    else
                                    {
                                        // With the Fora flag, 1.5 becomes "+1.5", -1.5 stays
                                        // "-1.5" and 0 stays "0".
                                        if (nvalue > 0)
                                        {
                                            value = "+" + Convert.ToDouble(propertys[prop]).ToString();
                                        }
                                        else
                                        {
                                            value = Convert.ToDouble(propertys[prop]).ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    if (propertys[prop] is string)
                                    {
                                        // A string property is used as-is; any other type, or a
                                        // missing property, makes the part fail.
                                        value = Convert.ToString(propertys[prop]);
                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }

                        ret += value;
                    }
                    else
                    {
                        // The tag is null or empty on this path, so it adds nothing to the result.
                        ret += Tag;
                    }

                    // Postfix is appended only once the tag has resolved, since a failing tag has
                    // already returned null.
                    if (!string.IsNullOrEmpty(Postfix))
                    {
                        ret += Postfix;
                    }

                    return ret;
                }
            }

            #endregion
        }

        #endregion
    }
}
