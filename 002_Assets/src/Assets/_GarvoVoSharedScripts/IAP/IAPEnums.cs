namespace Assets._GarvoVoSharedScripts.IAP
{
    /// <summary>
    /// Why a store purchase failed. The store is not part of this program and the client names no
    /// code, so none is listed.
    /// </summary>
    public enum IAPPurchaseErrorCode
    {
    }

    /// <summary>
    /// The kind of a store product; the client names none.
    /// </summary>
    public enum IAPProductType
    {
    }
}
