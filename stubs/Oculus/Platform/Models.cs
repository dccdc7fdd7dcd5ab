// Stand-in for the Oculus Platform SDK's models: the users, products and purchases its requests answer with.
using System.Collections.Generic;

namespace Oculus.Platform.Models
{
    public class User
    {
        /// <summary>
        /// These models are built from plain values here, while the Platform SDK builds them from
        /// native message handles.
        /// </summary>
        internal User(ulong id, string oculusID, string displayName, string imageURL, UserPresenceStatus presenceStatus, string presence)
        {
            ID = id;
            OculusID = oculusID;
            DisplayName = displayName;
            ImageURL = imageURL;
            PresenceStatus = presenceStatus;
            Presence = presence;
        }

        public ulong ID { get; }
        public string OculusID { get; }
        public string DisplayName { get; }
        public string ImageURL { get; }
        public UserPresenceStatus PresenceStatus { get; }
        public string Presence { get; }
    }

    public class UserArray : List<User>
    {
    }

    public class Product
    {
        internal Product(string sku, string formattedPrice)
        {
            Sku = sku;
            FormattedPrice = formattedPrice;
        }

        public string Sku { get; }
        public string FormattedPrice { get; }
    }

    public class ProductList : List<Product>
    {
        internal ProductList(IEnumerable<Product> products) : base(products)
        {
        }
    }

    public class Purchase
    {
        internal Purchase(string sku)
        {
            Sku = sku;
        }

        public string Sku { get; }
    }

    public class PurchaseList : List<Purchase>
    {
        internal PurchaseList(IEnumerable<Purchase> purchases) : base(purchases)
        {
        }
    }
}
