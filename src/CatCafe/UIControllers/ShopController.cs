/*
 * Shows and hides the shop UI through the base controller and forwards section scrolling to it.
 * OnShopOpened gets an empty handler at injection, so it is non-null after Initialize as long as
 * that handler stays attached.
 */
using CatCafe.Enums;
using CatCafe.UI;
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

namespace CatCafe.UIControllers
{
public class ShopController : UIMenuController
{
	private ShopUI _shop;

	public delegate void OnShopOpenedHandler();

	public OnShopOpenedHandler OnShopOpened;

	[Inject]
	private void Initialize(ShopUI shop)
	{
		_shop = shop;
		SetUIBehaviour(shop);

        OnShopOpened += HandleOnShopOpenedEmpty;
	}

    public void HandleOnShopOpenedEmpty()
    {
    }

    public override void ShowMenu()
	{
		base.ShowMenu();
	}

	public override void HideMenu()
	{
        base.HideMenu();
	}

	public void ScrollToSection(ShopPackType shopPackType)
	{
		_shop.ScrollToSection(shopPackType);
	}
}
}
