/*
 * Reads GIS metadata stored in the working drawing and keeps the results in static fields that
 * every caller shares. The metadata includes registered application names, a list of field names
 * and an FID-to-handle table. The handle table is turned into lists of model-space ObjectIds for
 * each FID, and the extended data of those entities is read into ordered field/value dictionaries.
 * The calls must come in order: GetTableHeader, or a direct set of strFieldTable, must supply the
 * field list before either xdata reader runs, and GetFidHandleMapping must fill FidToObjectIdMap
 * before GetFidFieldData walks it. Separately, a coordinate system name and WKT pair is written to
 * and read from an Xrecord in the named objects dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using ZwSoft.ZwCAD.DatabaseServices;
using System.Collections.Specialized;

namespace BelbeRio.Utility
{
    public class ZwDatabaseHelper
    {
        /// <summary>
        /// Field names taken from the header Xrecord, in stored order. Both xdata readers match
        /// type-1000 strings against this list, so it must be non-null before they run.
        /// </summary>
        private static List<String> m_strFieldsTable;
        /// <summary>
        /// One ordered dictionary per entity that has matching xdata. GetFidFieldData and
        /// GetEntitiesXData each replace the whole list, so the last call wins.
        /// </summary>
        private static List<OrderedDictionary> m_srcFieldsData;
        private static List<String> m_appNames;

        /// <summary>
        /// Keys are FIDs. Because a SortedDictionary is used, enumeration, and so the row order in
        /// GetFidFieldData, is ascending by FID.
        /// </summary>
        private static SortedDictionary<long, List<ObjectId>> m_fidToObjectIdMap;
        /// <summary>
        /// Holds FIDs as decimal strings, in record order, but only those that had at least one
        /// handle. Some of them may match no entity and so be missing from FidToObjectIdMap.
        /// </summary>
        private static List<String> m_fidList;

        /// <summary>
        /// Collects every registered application name that contains "ZWGIS_" anywhere in it.
        /// Matching is ordinal and case-sensitive, so "A_ZWGIS_B" is kept and "zwgis_b" is not. The
        /// transaction only reads and is disposed without Commit.
        /// </summary>
        public static void GetAppNames()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                RegAppTable pTable = pTrans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                if (null != pTable)
                {
                    List<String> appNameList = new List<string>();
                    foreach (ObjectId id in pTable)
                    {
                        RegAppTableRecord pRec = pTrans.GetObject(id, OpenMode.ForRead) as RegAppTableRecord;
                        if (null != pRec)
                        {
                            String strMatch = "ZWGIS_";
                            String strTableName = pRec.Name;
                            if (strTableName.Contains(strMatch))
                            {
                                appNameList.Add(strTableName);
                            }
                        }
                    }
                    // An empty list is stored when nothing matches, so callers get an empty list
                    // rather than null once the table has been read.
                    AppNames = appNameList;
                }
            }

        }

        //获取图层标头
        public static void GetTableHeader(String dictName, String xrcdName)
        {
            String strPrefix = "ZWGIS_";
            // Drops everything up to and including the first "ZWGIS_". For example, "ZWGIS_Roads"
            // becomes "Roads" and "A_ZWGIS_B" becomes "B". Names without the marker are used
            // unchanged.
            if (xrcdName.Contains(strPrefix))
            {
                xrcdName = xrcdName.Substring(xrcdName.IndexOf(strPrefix) + strPrefix.Length);
            }
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                DBDictionary pNodDict = pTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                // The path is named objects dictionary, then dictName, then an Xrecord named after
                // the stripped name. If any step is missing, strFieldTable keeps its earlier
                // value.
                if (null != pNodDict && pNodDict.Contains(dictName))
                {
                    ObjectId dictObj = pNodDict.GetAt(dictName);
                    DBDictionary pDict = dictObj.GetObject(OpenMode.ForRead) as DBDictionary;
                    if (null != pDict && pDict.Contains(xrcdName))
                    {
                        ObjectId tableObj = pDict.GetAt(xrcdName);
                        Xrecord pXrcd = tableObj.GetObject(OpenMode.ForRead) as Xrecord;
                        if (null != pXrcd)
                        {
                            ResultBuffer resBuff = pXrcd.Data;
                            TypedValue[] val = resBuff.AsArray();
                            List<string> fieldsTable = new List<string>();

                            foreach (TypedValue item in val)
                            {
                                // Only type-300 strings become field names. All other entries are
                                // skipped, and the stored order is kept.
                                switch (item.TypeCode)
                                {
                                    case 300:
                                        fieldsTable.Add((string)item.Value);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            strFieldTable = fieldsTable;
                        }
                    }
                }

            }
        }
        //更新数据系统映射
        public static void GetFidHandleMapping(String xrcdName)
        {
            // Uses the same name stripping as GetTableHeader. The stripped name also serves as the
            // layer name in EstablishMapping.
            String strDict = "ZWGISIDMAPPING";
            String strPrefix = "ZWGIS_";
            if (xrcdName.Contains(strPrefix))
            {
                xrcdName = xrcdName.Substring(xrcdName.IndexOf(strPrefix) + strPrefix.Length);
            }
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                DBDictionary pNodDict = pTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                if (null != pNodDict && pNodDict.Contains(strDict))
                {
                    ObjectId dictObj = pNodDict.GetAt(strDict);
                    DBDictionary pDict = dictObj.GetObject(OpenMode.ForRead) as DBDictionary;
                    if (null != pDict && pDict.Contains(xrcdName))
                    {
                        ObjectId tableObj = pDict.GetAt(xrcdName);
                        Xrecord pXrcd = tableObj.GetObject(OpenMode.ForRead) as Xrecord;
                        if (null != pXrcd)
                        {
                            List<string> Fidlist = new List<string>();
                            SortedDictionary<long, List<Handle>> fidHandleMap = new SortedDictionary<long, List<Handle>>();
                            ResultBuffer resBuff = pXrcd.Data;
                            TypedValue[] val = resBuff.AsArray();
                            var item = val.GetEnumerator();
                            int iMax = val.Length;
                            // The expected layout is 300 "FID", then 160 with the FID, then 300
                            // "ENTHANDLE", then one or two hex handle strings as 300. For example,
                            // [300 "FID", 160 42, 300 "ENTHANDLE", 300 "1A3", 300 "1B0"] maps 42
                            // to handles 0x1A3 and 0x1B0, which are 419 and 432.
                            for (int i = 0; i < iMax; i++)
                            {
                                TypedValue curValue = val[i];
                                // Each step looks ahead within the record and consumes only
                                // what it reads, so a missing part leaves the next "FID" marker
                                // for the next loop pass.
                                if (300 == curValue.TypeCode && "FID" == (string)curValue.Value && iMax > i + 1)
                                {
                                    i++;
                                    curValue = val[i];
                                    // If the entry after "FID" is not type 160, it has already
                                    // been consumed, and the loop moves on to look for the next
                                    // marker.
                                    if (160 == curValue.TypeCode)
                                    {
                                        Int64 cFID = (long)curValue.Value;
                                        List<Handle> cHandleList = new List<Handle>();
                                        if (iMax > i + 1 && 300 == val[i + 1].TypeCode && "ENTHANDLE" == (string)val[i + 1].Value)
                                        {
                                            i++;
                                            // A "FID" right after "ENTHANDLE" means this FID has
                                            // no handles. It is then dropped at the
                                            // cHandleList.Any() check.
                                            if (iMax > i + 1 && 300 == val[i + 1].TypeCode && "FID" != (string)val[i + 1].Value)
                                            {
                                                i++;
                                                curValue = val[i];
                                                // Handles are stored as hex text, so "1A3" parses to
                                                // 419. A string that is not hex throws
                                                // FormatException, which ends the whole call before
                                                // FidList is set.
                                                Handle cFirstHandle = new Handle(long.Parse((string)curValue.Value, System.Globalization.NumberStyles.AllowHexSpecifier));
                                                cHandleList.Add(cFirstHandle);
                                            }

                                            // An optional second handle marks the end of a range.
                                            // Only two handle strings are taken; any further
                                            // strings are not "FID" and get skipped by the main
                                            // loop.
                                            if (iMax > i + 1)
                                            {
                                                curValue = val[i + 1];
                                                if (300 == curValue.TypeCode && "FID" != (string)curValue.Value)
                                                {
                                                    i++;
                                                    Handle cSecondHandle = new Handle(long.Parse((string)curValue.Value, System.Globalization.NumberStyles.AllowHexSpecifier));
                                                    cHandleList.Add(cSecondHandle);
                                                }
                                            }

                                        }

                                        if (cHandleList.Any())
                                        {
                                            Fidlist.Add(cFID.ToString());
                                            // SortedDictionary.Add throws ArgumentException if the
                                            // same FID occurs twice in the record.
                                            fidHandleMap.Add(cFID, cHandleList);
                                        }

                                    }

                                }
                            }
                            // FidList is set before the mapping is built, so it can list FIDs that
                            // EstablishMapping later finds no entity for.
                            FidList = Fidlist;
                            EstablishMapping(xrcdName, fidHandleMap);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// For each FID, this finds the first layer entity whose handle equals the first handle. If
        /// a second handle exists, it keeps taking the following entities while their handle value
        /// is at most the second, stopping at the equal one or at the first larger one. For
        /// example, with layer handles 0x10, 0x12, 0x15, 0x20: the pair [0x12, 0x15] gives 0x12 and
        /// 0x15, and the pair [0x12, 0x18] gives 0x12 and 0x15, then stops at 0x20.
        /// </summary>
        private static void EstablishMapping(String layerName, SortedDictionary<long, List<Handle>> fidHandleMap)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord pModelSpace = pTrans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead) as BlockTableRecord;
                SortedDictionary<long, List<ObjectId>> tempFidToObjectMap = new SortedDictionary<long, List<ObjectId>>();
                // The layer's entities in model-space order; each FID scans them from the start, so
                // FIDs need not come in drawing order and a range holds only the layer's entities.
                List<ObjectId> layerIds = new List<ObjectId>();
                foreach (ObjectId cId in pModelSpace)
                {
                    // For objects that are not entities, the null-conditional gives a null Layer,
                    // so they are skipped. The layer name comparison is case-sensitive.
                    if ((pTrans.GetObject(cId, OpenMode.ForRead) as Entity)?.Layer == layerName)
                    {
                        layerIds.Add(cId);
                    }
                }
                foreach (KeyValuePair<long, List<Handle>> kv in fidHandleMap)
                {
                    List<Handle> cHandleList = kv.Value;
                    // The list is never empty, because GetFidHandleMapping only stores FIDs with
                    // at least one handle.
                    Handle curHandle = cHandleList[0];
                    List<ObjectId> cObjectIdList = new List<ObjectId>();
                    var idsEnumerator = layerIds.GetEnumerator();
                    while (idsEnumerator.MoveNext())
                    {
                        ObjectId cId = idsEnumerator.Current;
                        if (cId.Handle == curHandle)
                        {
                            cObjectIdList.Add(cId);

                            if (cHandleList.Count > 1)
                            {
                                Handle secondHandle = cHandleList[1];
                                while (idsEnumerator.MoveNext())
                                {
                                    cId = idsEnumerator.Current;
                                    // Raw handle values are compared in model-space order. A range
                                    // therefore includes every later layer entity up to the first
                                    // one with a handle above the end, even if handles are not in
                                    // ascending order.
                                    if (cId.Handle.Value <= secondHandle.Value)
                                    {
                                        cObjectIdList.Add(cId);
                                        if (cId.Handle.Value == secondHandle.Value)
                                        {
                                            break;
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            if (cObjectIdList.Any())
                            {
                                tempFidToObjectMap.Add(kv.Key, cObjectIdList);
                            }
                            // Stops the scan once the first handle has been found. A FID whose
                            // first handle is not on the layer gets no entry in the map.
                            break;
                        }
                    }
                }
                // The map is replaced even when it is empty, which clears results from an earlier
                // layer.
                FidToObjectIdMap = tempFidToObjectMap;
            }


        }

        //根据appName获取FID的具体值
        public static void GetFidFieldData(String strAppName)
        {
            // Needs FidToObjectIdMap from GetFidHandleMapping and a non-null strFieldTable. Only
            // the first entity of each FID's range is read, and each resulting row starts with
            // "FID". Rows come out in ascending FID order.
            List<OrderedDictionary> fidDataList = new List<OrderedDictionary>();
            //遍历需要获取数据的对象，可能不只是一个
            foreach (KeyValuePair<long, List<ObjectId>> kv in FidToObjectIdMap)
            {
                long iFid = kv.Key;
                List<ObjectId> objList = kv.Value;
                Database db = HostApplicationServices.WorkingDatabase;
                using (Transaction pTrans = db.TransactionManager.StartTransaction())
                {
                    ObjectId cId = objList[0];
                    Entity ent = pTrans.GetObject(cId, OpenMode.ForRead) as Entity;
                    // Passing bNeedFid as true means every entity with xdata for the app yields a
                    // row, even when none of its fields match.
                    GetFIDEntityXData(strAppName, ent, ref fidDataList, iFid, true);
                }
            }
            srcFieldsData = fidDataList;
        }

        //读取图层系统以及自定义属性的数据
        public static void GetEntitiesXData(String strAppName)
        {
            // Reads every model-space object, with no layer filter and no FID column. Only
            // entities with at least one matching field become rows.
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord pModelSpace = pTrans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead) as BlockTableRecord;
                List<OrderedDictionary> srcData = new List<OrderedDictionary>();

                List<Entity> cEntitiesList = new List<Entity>();
                foreach (ObjectId cID in pModelSpace)
                {
                    Entity ent = pTrans.GetObject(cID, OpenMode.ForRead) as Entity;
                    cEntitiesList.Add(ent);  
                }

                foreach (Entity entity in cEntitiesList)
                {
                    GetEntityXData(strAppName, entity, ref srcData);
                }

                // ToList stores a copy, separate from the local list.
                srcFieldsData = srcData.ToList();
            }
        }

        private static void SetEntityXData(ObjectId entityId)
        {

        }

        /// <summary>
        /// 获取系统以及自定义属性数据
        /// </summary>
        /// <param name="strAppName">PMA|ZGIS</param>
        /// <param name="entity"></param>
        /// <param name="srcData"></param>
        private static void GetEntityXData(String strAppName, Entity entity, ref List<OrderedDictionary> srcData, long iFid = -1, bool bNeedFid = false)
        {
            // GetXDataForApplication returns null when the entity has no xdata registered under
            // strAppName, and such entities add nothing.
            ResultBuffer resBuf = entity.GetXDataForApplication(strAppName);
            if (null != resBuf)
            {
                OrderedDictionary dataDict = new OrderedDictionary();
                //默认的结果缓冲为空，并不是null，无需再进行判断
                ResultBufferEnumerator itr = resBuf.GetEnumerator();
                while (itr.MoveNext())
                {
                    TypedValue item = itr.Current;
                    // A type-1000 string that is a known field name is read as the key, and the
                    // item after it is taken as the value whatever its type code. The value is
                    // consumed here, so it is never mistaken for a name. For example, [1000
                    // "NAME", 1000 "Main", 1000 "LEN", 1070 12] gives {NAME: "Main", LEN: "12"}.
                    if (1000 == item.TypeCode)
                    {
                        string strMultiMatch = item.Value as string;
                        if (m_strFieldsTable.Contains(strMultiMatch))
                        {
                            itr.MoveNext();
                            item = itr.Current;
                            String strValue = item.Value.ToString();
                            // OrderedDictionary.Add throws ArgumentException if the same field
                            // name occurs twice in one entity's xdata.
                            dataDict.Add(strMultiMatch, strValue);
                        }
                    }
                }
                if (bNeedFid)
                {
                    // "FID" is inserted at position 0 only when no xdata field already has that
                    // name. An existing "FID" value is kept where it is.
                    addExtraFieldToEnt(ref dataDict, "FID", iFid.ToString(), 0);
                }

                // Entities with no matching field are left out of the result.
                if (dataDict.Count != 0)
                {
                    srcData.Add(dataDict);
                }
            }
        }

        /// <summary>
        /// 钙方法只能用于FID数据的寻找，之后不改
        /// 通过实体所拥有的appname，获取对应的xdata，格式与GetEntityXData不同
        /// 使用有序字典，保持顺序
        /// </summary>
        /// <param name="strAppName">PMA|ZGIS</param>
        /// <param name="entity">用于获取extended data</param>
        /// <param name="srcData">返回的对象</param>       
        private static void GetFIDEntityXData(String strAppName, Entity entity, ref List<OrderedDictionary> srcData, long iFid = -1, bool bNeedFid = false)
        {
            // Performs the same steps as GetEntityXData; GetFidFieldData calls this copy.
            ResultBuffer resBuf = entity.GetXDataForApplication(strAppName);
            if (null != resBuf)
            {
                OrderedDictionary dataDict = new OrderedDictionary();
                //默认的结果缓冲为空，并不是null，无需再进行判断
                ResultBufferEnumerator itr = resBuf.GetEnumerator();
                while (itr.MoveNext())
                {
                    TypedValue item = itr.Current;
                    if (1000 == item.TypeCode)
                    {
                        string strMultiMatch = item.Value as string;
                        if (m_strFieldsTable.Contains(strMultiMatch))
                        {
                            itr.MoveNext();
                            item = itr.Current;
                            String strValue = item.Value.ToString();
                            dataDict.Add(strMultiMatch, strValue);
                        }
                    }
                }
                if (bNeedFid)
                {
                    addExtraFieldToEnt(ref dataDict, "FID", iFid.ToString(), 0);
                }
                if (dataDict.Count != 0)
                {
                    srcData.Add(dataDict);
                }
            }
        }

        /// <summary>
        /// Index 0 is always valid for OrderedDictionary.Insert. A larger iPosition must not exceed
        /// Count.
        /// </summary>
        private static void addExtraFieldToEnt(ref OrderedDictionary srcPairs, String fieldName, String fieldValue, int iPosition)
        {
            if (!srcPairs.Contains(fieldName))
            {
                srcPairs.Insert(iPosition, fieldName, fieldValue);
            }
        }

        /// <summary>
        /// Stores the name and WKT as two type-300 entries in a new Xrecord under dictName. Any
        /// existing entry under that name, whatever its type, is removed first. The transaction
        /// commits only when the named objects dictionary opens.
        /// </summary>
        public static void SetCoordinateSystem(String sWKT, String csName, String dictName)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                DBDictionary pNodDict = pTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                if (null != pNodDict)
                {
                    if (pNodDict.Contains(dictName))
                    {
                        pNodDict.Remove(dictName);
                    }
                    Xrecord pXrcd = new Xrecord();
                    // The name comes first and the WKT second, which is the order
                    // GetCoordinateSystem returns them in.
                    pXrcd.Data = new ResultBuffer(new TypedValue(300, csName), new TypedValue(300, sWKT));
                    pNodDict.SetAt(dictName, pXrcd);
                    // The new Xrecord is registered with the transaction after SetAt has added it
                    // to the dictionary.
                    pTrans.AddNewlyCreatedDBObject(pXrcd, true);
                    pTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Returns the type-300 strings in stored order, which is name then WKT when written by
        /// SetCoordinateSystem, or an empty list if nothing is found.
        /// </summary>
        public static List<string> GetCoordinateSystem(String dictName)
        {
            List<string> csRes = new List<string>();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction pTrans = db.TransactionManager.StartTransaction())
            {
                DBDictionary pNodDict = pTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite) as DBDictionary;
                if (null != pNodDict)
                {
                    // If the entry is missing, or is not an Xrecord, csRes stays empty.
                    if (pNodDict.Contains(dictName))
                    {
                        ObjectId tableObj = pNodDict.GetAt(dictName);
                        Xrecord pXrcd = tableObj.GetObject(OpenMode.ForRead) as Xrecord;
                        if (null != pXrcd)
                        {
                            ResultBuffer resBuff = pXrcd.Data;
                            TypedValue[] val = resBuff.AsArray();

                            foreach (TypedValue item in val)
                            {
                                switch (item.TypeCode)
                                {
                                    case 300:
                                        csRes.Add(item.Value.ToString());
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }

                }
            }

            return csRes;
        }
        /// <summary>
        /// The properties expose the static fields directly. Setting strFieldTable lets a caller
        /// provide the field list without calling GetTableHeader, and every setter replaces state
        /// shared by all callers.
        /// </summary>
        public static List<String> strFieldTable { get => m_strFieldsTable; set => m_strFieldsTable = value; }
        public static List<OrderedDictionary> srcFieldsData { get => m_srcFieldsData; set => m_srcFieldsData = value; }
        public static List<string> AppNames { get => m_appNames; set => m_appNames = value; }
        public static SortedDictionary<Int64, List<ObjectId>> FidToObjectIdMap { get => m_fidToObjectIdMap; set => m_fidToObjectIdMap = value; }
        public static List<string> FidList { get => m_fidList; set => m_fidList = value; }
    }
}
