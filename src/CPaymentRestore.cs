/*
 * Stores purchase receipts in a local SQLite file and keeps an in-memory dictionary keyed by
 * transaction id as the working copy. Init opens or creates the database, and Reset reloads the
 * dictionary from the table. A receipt is first added to memory with WritePaymentMemory and then
 * written by WritePaymentDB, which only inserts entries already in the dictionary. DeletePaymentDB
 * removes a receipt from both places; the other delete and drop calls each change only one of
 * them.
 */
using UnityEngine;
using SQLite4Unity3d;
using System.Collections.Generic;

namespace SytaTo
{
    /// <summary>
    /// Row type of the receipt table. The primary key keeps TransactionId unique among stored rows.
    /// </summary>
    public class PaymentReceipt
    {
        [PrimaryKey]
        public string TransactionId { get; set; }

        public string ProductId { get; set; }

        public string ReceiptJson { get; set; }

        public string CouponKind { get; set; }

        public int CouponPer { get; set; }


    }

    public class CPaymentRestore
    {
        private const string LOG_TAG = "PaymentRestore";
        private const string SQLDB_NAME = "payment_restore.db";

        //DB연결정보
        private SQLiteConnection _connection;

        /// <summary>
        /// Copy of the table keyed by TransactionId. A key added here is in the database only after
        /// WritePaymentDB runs for it.
        /// </summary>
        private Dictionary<string, PaymentReceipt> _payList = new Dictionary<string, PaymentReceipt>();

        public Dictionary<string, PaymentReceipt> PaymentList { get { return _payList; } }

        public void Init()
        {
            //db 생성 또는 연결.
            CreateDB(SQLDB_NAME);
        }

        public void Reset()
        {
            // Clearing must come first, because ReadAllFromDB uses Dictionary.Add, which throws on
            // a key already present.
            ClearAllList();
            ReadAllFromDB();
        }

        private void ClearAllList()
        {
            if (_payList != null)
                _payList.Clear();
        }

        private void ReadAllFromDB()
        {
            if (_connection == null)
                return;

            IEnumerable<PaymentReceipt> iEnumerable = _connection.Table<PaymentReceipt>();

            foreach(PaymentReceipt item in iEnumerable)
            {
                _payList.Add(item.TransactionId, item);
            }
        }

        public void WritePaymentDB(string tid)
        {
            if (_connection == null)
                return;

            // A tid never added by WritePaymentMemory is ignored, so the memory entry has to exist
            // before this call.
            if (!_payList.ContainsKey(tid))
                return;

            PaymentReceipt payment = _payList[tid];
            int rval = _connection.Insert(payment);
        }

        public void DeletePaymentDB(string tid)
        {
            if (_connection == null)
                return;

            if (!_payList.ContainsKey(tid))
                return;

            PaymentReceipt payment = _payList[tid];

            int rval = _connection.Delete<PaymentReceipt>(payment.TransactionId); // idx를 pk로 해서 콘솔로 delete에  pk(키)값을 데이터 지워줌
            _payList.Remove(tid);
        }

        public void WritePaymentMemory(string tid, string pid, string json, string couponKind = "none", int couponPer = 0)
        {
            if (_payList == null)
                return;

            PaymentReceipt payment = new PaymentReceipt();
            payment.TransactionId = tid;
            payment.ProductId = pid;
            payment.ReceiptJson = json;
            payment.CouponKind = couponKind;
            payment.CouponPer = couponPer;

            // Add throws ArgumentException if the tid is already in the dictionary, for example
            // after Reset has loaded it from the table.
            _payList.Add(payment.TransactionId, payment);
        }

        public void DeletePaymentMemory(string tid)
        {
            if (_payList == null)
                return;

            if (!_payList.ContainsKey(tid))
                return;

            _payList.Remove(tid);
        }

        public void RemoveAllFromDB()
        {
            if (_connection == null)
                return;

            // Empties the table only. The dictionary keeps its entries until Reset or the memory
            // deletes remove them.
            _connection.DeleteAll<PaymentReceipt>();
        }

        public void DropTable()
        {
            if (_connection == null)
                return;

            _connection.DropTable<PaymentReceipt>();
        }

        //-- 테스트코드 (실제사용하지 않음)--
        private void InsertTest()
        {
            _connection.InsertAll(new[]{
                    new PaymentReceipt{ TransactionId = "1", ProductId="00100", ReceiptJson="Test1", CouponKind="plus", CouponPer=50},
                    new PaymentReceipt { TransactionId = "2", ProductId="00200", ReceiptJson="Test", CouponKind="vip", CouponPer=100 }
                }
            );
        }

        //-- 테스트코드 (실제사용하지 않음)--
        private void SelectTest()
        {
            // 단순 조건문으로 검색
            PaymentReceipt query = _connection.Table<PaymentReceipt>().Where(x => x.TransactionId == "1").FirstOrDefault();
        }

        public void CreateDB(string DatabaseName)
        {
            string filepath = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseName);

            // If the database is not yet in persistent storage, a copy packaged in the
            // application's assets is read through a jar:file URL and written there.
            if (!System.IO.File.Exists(filepath))
            {
                Debug.Log("Database not in Persistent path");
                WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);

                // Spins until the read finishes, blocking the calling thread.
                while (!(loadDB.isDone)) { }

                System.IO.File.WriteAllBytes(filepath, loadDB.bytes);
                Debug.Log("Database written");
            }

            string filepath2 = filepath;

            // The Create flag makes SQLite create an empty file if none exists. CreateTable then
            // adds the receipt table when it is missing.
            _connection = new SQLiteConnection(filepath2, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);

            if (_connection != null)
            {
                _connection.CreateTable<PaymentReceipt>();
            }
        }
    }
}
