public interface IOnSkinChoose {
	void OnSkinChoose(ItemSkinController item);
}
