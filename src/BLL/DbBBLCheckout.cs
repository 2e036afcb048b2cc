/*
 * Static pass-through layer: each method creates a new DbDAL and returns its ReturnBaseModel
 * unchanged, so saving a checkout and advancing a store's posting date each run in DbDAL's own
 * transaction.
 */
using Checkout.DAL;
using PosCommons.Model;
using System;
using System.Collections.Generic;

namespace Checkout.BLL
{
    class DbBBLCheckout
    {
        

        public static ReturnBaseModel InsertCheckoutData(Dictionary<string, object> checkoutHeader,
            List<Dictionary<string, object>> checkoutItem,DateTime postingDate,String storeId)
        {
            DbDAL dal = new DbDAL();
            return dal.InsertCheckoutData(checkoutHeader, checkoutItem,postingDate,storeId);
        }

        public static ReturnBaseModel updatePostingDate(DateTime postingDate, String storeId)
        {
            DbDAL dal = new DbDAL();
            return dal.updatePostingDate(postingDate, storeId);
        }

      
    }
}
