/*
 * Keeps one shared data manager in a static field and moves its data to and from binary files,
 * byte arrays and JSON through JUtil. Each read builds a separate manager: if no shared instance
 * exists it becomes the instance, otherwise its data is handed to the existing one through
 * CloneDataInfos, and then OnLoad runs on the loaded object. Spreadsheets are fetched with
 * UnityWebRequest into a WorkBook, and LoadExcelSheet turns rows into JDataInfo objects by
 * reflecting over fields marked with ColumnAttribute. Subclasses hook in through the virtual
 * ImportExcelDatas, OnLoad and CloneDataInfos, whose base bodies are empty.
 */
using FlexFramework.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Zensator
{
	/// <summary>
	/// JデータのManager(ベース実装)
	/// </summary>
	[Serializable]
	public class JDataInfoManager
    {
        /// <summary>
        /// Set by every constructor call and by a read when it is still null.
        /// </summary>
        protected static JDataInfoManager _instance;
        public static JDataInfoManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Each new manager replaces the shared instance, so the most recently constructed one
        /// wins.
        /// </summary>
        public JDataInfoManager()
        {
            _instance = this;
        }

        // すべてのデータを消す
        public virtual void Clear()
        {
            // GetType returns the runtime subclass, so fields declared there are included;
            // GetFields with no flags yields only public fields.
            Type t = GetType();
            FieldInfo[] fields = t.GetFields();
            foreach (var fi in fields)
            {
                if (typeof(IDictionary).IsAssignableFrom(fi.FieldType))
                {
                    var dict = fi.GetValue(this) as IDictionary;
                    dict.Clear();
                }
                if (typeof(IList).IsAssignableFrom(fi.FieldType))
                {
                    var list = fi.GetValue(this) as IList;
                    list.Clear();
                }
            }
        }
        // Binaryファイルに書き出し
        public void WriteAllBinaryDataInfos(string filename)
        {
            JUtil.SerializeBinary(filename, this);
            JLogger.Write_NOTICE("[DataInfoManager] WriteAllBinaryDataInfos:" + filename);
        }
        // Binaryファイルから読みだし
        public void ReadAllBinaryDataInfos(string filename)
        {
            // When an instance already exists, the loaded object is not kept; its data reaches the
            // instance only through an overriding CloneDataInfos, since the base version does
            // nothing.
            var loaded = JUtil.DeserializeBinary<JDataInfoManager>(filename);
            if (_instance == null)
            {
                _instance = loaded;
            }
            else
            {
                _instance.CloneDataInfos(loaded);
            }
            loaded.OnLoad();
            JLogger.Write_NOTICE("[DataInfoManager] ReadAllBinaryDataInfos:" + filename);
        }
        // Binaryから読み込み
        public void ReadAllBinaryDataInfos(Byte[] data)
        {
            // Same flow as the file overload, reading from bytes already in memory.
            var loaded = JUtil.DeserializeBinary<JDataInfoManager>(data);
            if (_instance == null)
            {
                _instance = loaded;
            }
            else
            {
                _instance.CloneDataInfos(loaded);
            }
            loaded.OnLoad();
            JLogger.Write_NOTICE("[DataInfoManager] ReadAllBinaryDataInfos:");
        }

        // Jsonファイルに書き出し
        public void WriteAllJsonFile(string filename)
        {
            JUtil.WriteAllText(filename, JUtil.ToJson(this));
            JLogger.Write_NOTICE("[DataInfoManager] WriteAllJsonDataInfos:" + filename);
        }
        // jsonテキストから読みだし
        public void ReadAllJsonText(string json)
        {
            // Same replace-or-clone flow as the binary reads; OnLoad is invoked on the
            // deserialized object, not on the shared instance.
            JDataInfoManager loaded = JUtil.FromJson<JDataInfoManager>(json);
            if (_instance == null)
            {
                _instance = loaded;
            }
            else
            {
                _instance.CloneDataInfos(loaded);
            }
            loaded.OnLoad();
            JLogger.Write_NOTICE("[DataInfoManager] ReadAllJsonDataInfos:");
        }

        /// <summary>
        /// Always returns false here without reading anything.
        /// </summary>
        public bool LoadExcelDataInfos(string excelFilename, bool forceImportExcel)
        {
	        return false;
        }

        public static async Task<WorkBook> LoadExcelAsync(string fullExcelPath)
        {
            using (var www = UnityWebRequest.Get(fullExcelPath))
            {
                await www.SendWebRequest();

                // The WorkBook is built from the downloaded bytes before the using block disposes
                // the request.
                var workBook = new WorkBook(www.downloadHandler.data);
                return workBook;
            }
        }

        public static WorkBook LoadExcel(string fullExcelPath)
        {
            using (var www = UnityWebRequest.Get(fullExcelPath))
            {
                // Blocks through JUtil.WaitSync instead of awaiting, so the caller's thread waits
                // for the download.
                JUtil.WaitSync(www.SendWebRequest(), null, 50);

                var workBook = new WorkBook(www.downloadHandler.data);
                return workBook;
            }
        }



        // sheetName の sheetを読み込む
        public static IEnumerable<T> LoadExcelSheet<T>(WorkBook workBook, string sheetName)
            where T : JDataInfo, new()
        {
            // This is an iterator, so the sheet lookup and all row reading happen only as the
            // caller enumerates.
            var sheet = workBook[sheetName];
            int rowIndex = 0;
            int rowCount = 0;
            foreach (var row in sheet.Rows)
            {
                var di = new T();
                // The table attribute is read from each new row object; rowIndex is zero-based, so
                // with Ignore containing 0 the first row is skipped and the next row is checked as
                // index 1.
                var table = di.GetType().GetCustomAttributes(true).OfType<TableAttribute>().FirstOrDefault();
                if (table != null && table.Ignore.Contains(rowIndex++))
                {
                    continue;
                }
                // Only fields carrying ColumnAttribute are filled; a null conversion leaves the
                // field at its default, and a failing conversion is logged while the remaining
                // fields of the row are still processed.
                JReflection.FindAllFields(di).ForEach(f =>
                {
                    var ca = f.GetCustomAttributes(true).OfType<ColumnAttribute>().FirstOrDefault();
                    if (ca == null)
                    {
                        return;
                    }
                    try
                    {

                        var value = di.AutoConvert(f.FieldType, row[ca.Column].Text);
                        if (value != null)
                        {
                            f.SetValue(di, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        JLogger.Write_NOTICE("[Exception]Load [{0}]-{1}", sheetName, ex.Message);
                    }
                });
                // The first invalid row ends reading: neither it nor any later row is returned,
                // and rowCount counts only yielded rows.
                if (!di.IsValid)
                {
                    break;
                }
                rowCount++;
                yield return di;
            }
            // Logged only when enumeration reaches this point, not if the caller stops early.
            JLogger.Write_NOTICE("[Excel]Load [{0}]-{1}Rows", sheetName, rowCount);
        }

        // データのインポート
        public virtual void ImportExcelDatas(WorkBook workBook)
        {
        }

        // 何か読み込んだ後の処理
        public virtual void OnLoad()
        {
        }

        // DataInfosのインスタンスでデータを入れ替える
        public virtual void CloneDataInfos(JDataInfoManager src)
        {
        }
    }
}
