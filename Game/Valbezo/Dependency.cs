/*
 * Models shop purchase conditions as objects. The abstract Dependency has factory methods, and
 * there are two item-based kinds. ItemDependency holds when the named item exists and is owned.
 * NoItemDependency holds when the item is unknown or not owned. Each checks real ownership and
 * ownership in a VirtualShopSave, and CheckIntegrity reports unknown items.
 */
namespace Valbezo
{
	//
    // Dependency class definition
	//
	public abstract class Dependency
	{
		public static Dependency CreateItemDependency(string itemName)
		{
			return new ItemDependency(itemName);
		}

		public static Dependency CreateNoItemDependency(string itemName)
		{
			return new NoItemDependency(itemName);
		}

		/// <summary>
		/// Logs and returns null for an invalid expression, so callers must handle a null result.
		/// </summary>
		public static Dependency CreateGameplayDependency(string unParsedDependency)
		{
			if( GameplayDependency.IsExpressionValid(unParsedDependency) )
			{
				return new GameplayDependency(unParsedDependency);
			}

			UnityEngine.Debug.LogError("[Shop] Malformed Gameplay dependency : "+unParsedDependency);
			return null;
		}

		public static Dependency CreateAddsDependency()
		{
			return new AddsDependency();
		}

		
		// Return true is a dependency is satisfied
		// Called when buying an item
		public abstract bool IsDependencySatisfied();
		
		// Return true is a dependency is virtually satisfied (using Save file)
		// Called by the PromoMenu script
		public abstract bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave);

		// Return true is everything is valid in the definition.
		public abstract bool CheckIntegrity();

		// Return true if this is a Gameplay dependency
		public abstract bool IsGameplayDependency { get; }
	}


	//
	// Item Dependency definition
	//
	public class ItemDependency : Dependency
	{
		private string _itemName;
		
		public ItemDependency(string itemName)
		{
			_itemName = itemName;
		}

		public override bool IsDependencySatisfied()
		{
			ShopItem item = Shop.Instance.GetShopItem(_itemName);
			// An unknown item name gives false.
			return (item != null) && (item.IsOwned);
		}

		public override bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave)
		{
			ShopItem item = Shop.Instance.GetShopItem(_itemName);
			return (item != null) && (item.IsVirtuallyOwned(virtualSave));
		}

		/// <summary>
		/// Returns false only for an unknown item. A consumable item only logs a warning and still
		/// passes.
		/// </summary>
		public override bool CheckIntegrity()
		{
			ShopItem item = Shop.Instance.GetShopItem (_itemName);
			
			if( null == item )
			{
				UnityEngine.Debug.LogError("[Shop] An item dependency has been created on an undefined item : "+_itemName);
				return false;
			}

			if( item.Consumable == true )
			{
				UnityEngine.Debug.LogWarning("[Shop] A dependency has been created on "+item.Name+" which is a consumable... It is probably an error.");
			}

			return true;
		}

		public override bool IsGameplayDependency { get {return false;}}
	}

	//
	// NoItem Dependency definition
	//
	public class NoItemDependency : Dependency
	{
		private string _itemName;
		
		public NoItemDependency(string itemName)
		{
			_itemName = itemName;
		}

		public override bool IsDependencySatisfied()
		{
			ShopItem item = Shop.Instance.GetShopItem(_itemName);
			// An unknown item counts as satisfied here, although CheckIntegrity reports it as an
			// error.
			return (item == null) || ( ! item.IsOwned);
		}

		public override bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave)
		{
			ShopItem item = Shop.Instance.GetShopItem(_itemName);
			return (item == null) || ( ! item.IsVirtuallyOwned(virtualSave));
		}

		public override bool CheckIntegrity()
		{
			ShopItem item = Shop.Instance.GetShopItem (_itemName);
			
			if( null == item )
			{
				UnityEngine.Debug.LogError("[Shop] An no-item dependency has been created on an undefined item : "+_itemName);
				return false;
			}
			
			if( item.Consumable == true )
			{
				UnityEngine.Debug.LogWarning("[Shop] A no-dependency has been created on "+item.Name+" which is a consumable... It is probably an error.");
			}
			
			return true;
		}
		
		public override bool IsGameplayDependency { get {return false;}}
	}
}
