/*
 * Command-line entry that branches on args[0]: checkout saves a header and items for a store and
 * posting date, postingdate updates a store's posting date, and any other command exits without
 * output; both branches print flag and msg.
 */
using Checkout.BLL;
using PosCommons.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Checkout
{
    class Program
    {
        static void Main(string[] args)
        {
            ReturnBaseModel rt;
            // Argument order is store id, date, header, then one argument per item, e.g. checkout
            // S01 <date> CHECKOUT_ID=C1 CHECKOUT_ID=C1,PRODUCT_ID=A.
            if (args[0] == "checkout")
            {
                List<Dictionary<string, object>> items = args.Skip(4).Select(ToDictionary).ToList();
                rt = DbBBLCheckout.InsertCheckoutData(ToDictionary(args[3]), items, DateTime.Parse(args[2]), args[1]);
            }
            else if (args[0] == "postingdate")
            {
                rt = DbBBLCheckout.updatePostingDate(DateTime.Parse(args[2]), args[1]);
            }
            else
            {
                return;
            }
            Console.WriteLine(rt.flag + " " + rt.msg);
        }

        /// <summary>
        /// COLUMN=value,COLUMN=value 转换为Dictionary
        /// </summary>
        static Dictionary<string, object> ToDictionary(string arg)
        {
            // Splitting on the first '=' only keeps later '=' in the value, so A=x=y maps A to
            // "x=y"; a pair with no '=' fails on p[1] and a repeated key throws.
            return arg.Split(',').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => (object)p[1]);
        }
    }
}
