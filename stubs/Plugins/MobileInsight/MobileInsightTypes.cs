// Stand-in for the MobileInsight Unity SDK's value types (MobileInsightCurrency, MobileInsightItem) and
// its argument checks (MobileInsightBindingUtil), as the game and MobileInsightBindingAndroid use them.
using System;
using System.Globalization;

public class MobileInsightCurrency
{
	public MICurrencyType Currency { get; private set; }
	public bool IsSoft { get; private set; }

	public void SetHardCurrency(MICurrencyType currency)
	{
		Currency = currency;
		IsSoft = false;
	}

	public override string ToString() { return (IsSoft ? "soft " : "hard ") + Currency; }
}

public class MobileInsightItem
{
	public string ItemID { get; private set; }
	public int Quantity { get; private set; }
	public float Price { get; private set; }

	public MobileInsightItem(string itemID, int quantity, float price)
	{
		ItemID = itemID;
		Quantity = quantity;
		Price = price;
	}

	public override string ToString() { return ItemID + " x" + Quantity + " @" + Price.ToString(CultureInfo.InvariantCulture); }
}

public static class MobileInsightBindingUtil
{
	/// <summary>The text as given, or empty for null.</summary>
	public static string ValidateString(string value) { return value ?? string.Empty; }

	public static string ValidateItemID(string itemID) { return itemID ?? string.Empty; }

	public static string ValidateCurrencyType(MICurrencyType currency) { return currency.ToString(); }

	/// <summary>A date in the SDK's form yyyy/MM/dd, or empty when the text is not one.</summary>
	public static string ValidateDateString(string date)
	{
		DateTime parsed;
		return DateTime.TryParseExact(date, "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed) ? date : string.Empty;
	}
}
