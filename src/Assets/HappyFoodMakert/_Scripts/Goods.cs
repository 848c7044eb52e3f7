/// <summary>
/// Holds one purchasable item: its ItemType, item index, IAP id and whether it has been bought.
/// </summary>
public class Goods {
	public ItemType type;
	public bool isBuy;
	public int itemIdx = -1;
	public string iapId = string.Empty;
	public Goods(ItemType type, int itemIdx, string iapId, bool isBuy) {
		this.type = type;
		this.itemIdx = itemIdx;
		this.iapId = iapId;
		this.isBuy = isBuy;
	}
}
