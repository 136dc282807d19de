/// <summary>
/// A page of the career shop: its place among the shop's tabs and its name.
/// </summary>
public interface IShopComponent
{
	/// <summary>
	/// The shop sets each page's tab index through this.
	/// </summary>
	void SetShopIndex(int index);
	int GetShopIndex();
	string GetShopName();
}
