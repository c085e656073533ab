using System.Collections.Generic;
using Xunit;

public class SheetTests
{
	// A row of the sheet's answer: column 0, then the promo's columns 1 to 7.
	static string Row(string version, string title, string full = "FALSE")
	{
		return "{\"c\":[{\"v\":\"" + version + "\"},{\"v\":\"" + title + "\"},{\"v\":\"d\"},{\"v\":\"p." + title + "\"},{\"v\":\"i\"},{\"v\":\"a\"},{\"v\":\"u\"},{\"v\":\"" + full + "\"}]}";
	}

	static string Sheet(int cols, params string[] rows)
	{
		return "cb({\"table\":{\"cols\":[" + string.Join(",", new string[cols]).Replace(",", "{},") + "{}],\"rows\":[" + string.Join(",", rows) + "]}});";
	}

	[Fact]
	public void ParsesTheBlockBetweenMarkersAndTheFullColumn()
	{
		string[] rows = { Row("", "Before"), Row("####", "Head"), Row("2", "A", "true"), "{\"c\":[null,null,null,null,null,null,null,null]}", Row("", "B"), Row("####", "End"), Row("", "After") };
		List<MyPromo> promos = GamePromotion.parseForAppPromotion(Sheet(8, rows), false);
		Assert.Equal(new[] { "A", "B" }, promos.ConvertAll(p => p.getTitle()));
		Assert.True(promos[0].isPromoFull());
		Assert.False(promos[1].isPromoFull());
		Assert.False(GamePromotion.parseForAppPromotion(Sheet(7, rows), false)[0].isPromoFull());
	}
}
