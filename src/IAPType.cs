/// <summary>
/// Store panels and purchase codes. GameManager.IAPSuscess/IAPFail/IAPClick cast the code of the
/// purchase to this type and log its name; userData.isRemovedAds holds 900 or 999. All (0) is the
/// general store panel and the default of the stored limited-offer type.
/// </summary>
public enum IAPType
{
    All = 0,

    // +liveEachPurchase lives
    Lives = 50,
    // infinite life for 24 hours (1440 minutes)
    InfiniteLife24h = 24,
    // ads removed (stored in isRemovedAds)
    RemoveAds = 900,
    // unlimited pass for 3, 6, 12 and 24 hours
    UnlimitedPass3h = 903,
    UnlimitedPass6h = 906,
    UnlimitedPass12h = 912,
    UnlimitedPass24h = 924,
    // ads removed, second product (stored in isRemovedAds)
    RemoveAdsPremium = 999,
}
