using System;

/// <summary>
/// One cross-promoted game: the sheet's columns 1 to 7 of a promo row.
/// </summary>
public class MyPromo {

	private string title;
	private string description;
	private string packageName;
	private string imageLink;
	private string appIconLink;
	private string clickUrl;
	private bool promoFull = false;

	// Not stored, so it restarts at zero every launch.
	private int promoShownCount = 0;

	public MyPromo(string title, string description, string packageName, string imageLink, string appIconLink, string clickUrl)
	{
		this.title = title;
		this.description = description;
		this.packageName = packageName;
		this.imageLink = imageLink;
		this.appIconLink = appIconLink;
		this.clickUrl = clickUrl;
	}

	public string getTitle() { return title; }
	public string getDescription() { return description; }
	public string getPackageName() { return packageName; }
	public string getImageLink() { return imageLink; }
	public string getAppIconLink() { return appIconLink; }
	public string getClickUrl() { return clickUrl; }

	/// <summary>
	/// Column 7: TRUE, in any case, marks a full-screen promo.
	/// </summary>
	public void setFullPromo(string full)
	{
		promoFull = "TRUE".Equals(full, StringComparison.OrdinalIgnoreCase);
	}

	public bool isPromoFull() { return promoFull; }

	public int getPromoShownCount() { return promoShownCount; }
	public void increamentPromoShownCount() { promoShownCount = promoShownCount + 1; }
	public void resetPromoShownCount() { promoShownCount = 0; }
}
