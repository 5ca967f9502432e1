/*
 * Tracks the vault event: its grade, size, display size and unlock product. SetJsonData parses the
 * full event response, first through EventBaseData and then through body. SetJsonData_Payment
 * reads the same fields from a flat payment result. isChanged signals a size change, and this
 * class only ever sets it to true.
 */
using System;
using UnityEngine;
using LitJson;

namespace SytaTo
{
    [System.Serializable]
    public class VaultData : EventBaseData
    {
        public string status;
        public string grade;   // attr, silver gold platiun diamond
        public long vaultsize;
        public string sku;
        public double price;
        public string fancysize;
        public bool isChanged;

        public VaultData() : base() { }

        public override void SetJsonData(JsonData json)
        {
            base.SetJsonData(json);
            var body = JsonWrapper.GetObject(json, "body");
            status = JsonWrapper.GetString(body, "status");
            grade = JsonWrapper.GetString(body, "grade");
            long size = JsonWrapper.GetLong(body, "vaultsize");
            fancysize = JsonWrapper.GetString(body, "fancysize");
            var unlocksku = JsonWrapper.GetObject(body, "unlocksku");
            // When unlocksku is null, sku and price keep their previous values.
            if (unlocksku != null)
            {
                sku = JsonWrapper.GetString(unlocksku, "sku");
                price = JsonWrapper.GetDouble(unlocksku, "price");
            }
            // Compared before vaultsize is replaced. Stored 1000 and received 1500 sets isChanged;
            // receiving 1000 again leaves it as it was, not false.
            if (size != vaultsize)
            {
                isChanged = true;
            }
            vaultsize = size;
        }

        public void SetJsonData_Payment(JsonData json)
        {
            status = JsonWrapper.GetString(json, "status");
            grade = JsonWrapper.GetString(json, "grade");
            long size = JsonWrapper.GetLong(json, "vaultsize");
            fancysize = JsonWrapper.GetString(json, "fancysize");
            var unlocksku = JsonWrapper.GetObject(json, "unlocksku");
            if (unlocksku != null)
            {
                sku = JsonWrapper.GetString(unlocksku, "sku");
                price = JsonWrapper.GetDouble(unlocksku, "price");
            }
            // must display to screen
            isChanged = true;
            vaultsize = size;
        }
    }
}
