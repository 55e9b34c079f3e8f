/*
 * Plain data types for store results: purchase and restore outcomes with readable error text,
 * product lists split by ownership, products compared by Sku, and receipt payloads.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Assets._GarvoVoSharedScripts.IAP
{
	public class IAPPurchaseResult
	{
		public string Error
		{ 
			// With no message, gives only the code's name; otherwise message, space, code, e.g.
			// message "Timeout" with code X gives "Timeout X".
			get { return (String.IsNullOrEmpty(_error))?ErrorCode.ToString():_error + " " + ErrorCode; }
			set { _error = value; }
		}
		private string _error{ get; set; }
		public IAPPurchaseErrorCode ErrorCode{ get; set; }
		public IAPProduct Product{ get; set; }
	}

	public class IAPRestorePurchaseResult
	{
		public string Error
		{ 
			get { 
				// Unlike IAPPurchaseResult, an empty message still yields a leading space before
				// the code name.
				var error = (String.IsNullOrEmpty(_error))?String.Empty:_error;
				return error  + " " + ErrorCode; }
			set { _error = value; }
		}
		private string _error;
		public IAPPurchaseErrorCode ErrorCode{ get; set; }
	}

	public class IAPProductListResult
	{
		public IAPProductListResult(){
			AllProducts = new List<IAPProduct> ();
			FreeProducts = new List<IAPProduct> ();
		}

		public string Error{ get; set; }
		public List<IAPProduct> AllProducts{ get; set; }

		public List<IAPProduct> FreeProducts{ get; set; }

		public List<IAPProduct> OwnedProducts(){
			// Owned means in AllProducts with a receipt, plus every FreeProducts entry; Concat
			// keeps duplicates, so a free product that also has a receipt in AllProducts appears
			// twice.
			var ownedItems = AllProducts.Where (product => product.HasReceipt).ToList ().Concat(FreeProducts);
			return ownedItems.ToList();
		}

		public List<IAPProduct> NotOwnedProducts(){
			// FreeProducts is not consulted, so a free product listed in AllProducts without a
			// receipt counts as not owned.
			return AllProducts.Where (product => product.HasReceipt == false).ToList ();
		}

	}

	public class IAPProduct : IEquatable<IAPProduct>
	{
		public IAPProductType ProductType { get; set; }
		public string Sku { get; set; }

		public string CurrencyCode { get; set; }
		public string LocalizedName { get; set; }
		public string LocalizedDescription { get; set; }
		public decimal LocalizedPrice { get; set; }
		public string LocalizedPriceString { get; set; }

		public bool HasReceipt { get; set; }
		public bool Free { get; set; }


		/// <summary>
		/// Two products are equal when their Sku strings match; other fields are ignored.
		/// </summary>
		public bool Equals(IAPProduct other) {   
			if (other == null)
				return false;

			return (other.Sku == this.Sku );
		}
	}

	public class IAPReceipt
	{
		public String Store { get; set; }
		public String TransactionID { get; set; }
		public String Payload { get; set; }
	}

	public class IAPGoogleReceipt
	{
		public String json { get; set; }
		public String signature { get; set; }
	}

	public class IAPAmazonReceipt
	{
		public String receiptId { get; set; }
		public String userId { get; set; }
		public Boolean isSandbox { get; set; }
	}
}
