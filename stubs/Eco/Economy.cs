// Stand-in for the game server's economy: currencies, bank accounts and their holdings, the
// transaction ledger and contracts (Eco.Gameplay.Economy, Eco.Gameplay.Utils, Eco.Shared.Items).
// Plain in-memory lists; nothing is simulated beyond what a call needs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eco.Gameplay.Players;
using Eco.Gameplay.Utils;
using Eco.Shared.Utils;

namespace Eco.Shared.Items
{
	/// <summary>Personal credits and backed currencies; Personal is another name of Credit.</summary>
	public enum CurrencyType { Credit = 0, Personal = Credit, Backed = 1 }
}

namespace Eco.Gameplay.Utils
{
	using Eco.Gameplay.Economy;

	/// <summary>Wraps a currency that may be absent (no global currency set).</summary>
	public class CurrencyHandle
	{
		public CurrencyHandle(Currency currency) { Currency = currency; }
		public Currency Currency { get; }
	}
}

namespace Eco.Gameplay.Economy
{
	/// <summary>The currency types under the name the economy namespace gives them.</summary>
	public static class CurrencyType
	{
		public const Eco.Shared.Items.CurrencyType Credit = Eco.Shared.Items.CurrencyType.Credit;
		public const Eco.Shared.Items.CurrencyType Personal = Eco.Shared.Items.CurrencyType.Personal;
		public const Eco.Shared.Items.CurrencyType Backed = Eco.Shared.Items.CurrencyType.Backed;
	}

	public enum SpecialAccountType { None, Treasury }

	public class Currency
	{
		public Guid Id { get; } = Guid.NewGuid();
		public string CurrencyName { get; set; }
		public Eco.Shared.Items.CurrencyType CurrencyType { get; set; }
		public User Owner { get; set; }
		public bool Backed { get; set; }
		public string UILink() => CurrencyName;
		public override string ToString() => CurrencyName;
	}

	public class CurrencyManager : Singleton<CurrencyManager>
	{
		public List<Currency> Currencies { get; } = new List<Currency>();

		/// <summary>Never null; its Currency is null while no global currency is set.</summary>
		public CurrencyHandle DefaultCurrency { get; private set; } = new CurrencyHandle(null);

		/// <summary>World action: creates a currency.</summary>
		public Currency CreateCurrency(string name, Eco.Shared.Items.CurrencyType type, User owner, bool backed = false)
		{
			var currency = new Currency { CurrencyName = name, CurrencyType = type, Owner = owner, Backed = backed };
			Currencies.Add(currency);
			return currency;
		}

		/// <summary>World action: makes the currency the global one.</summary>
		public void SetDefaultCurrency(Currency c) => DefaultCurrency = new CurrencyHandle(c);
	}

	public class CurrencyHolding
	{
		public CurrencyHandle Currency { get; set; }
		public float Val { get; set; }
		public void SetVal(float val) => Val = val;
	}

	/// <summary>A set of users with the Delete the account permissions use.</summary>
	public class UserSet : HashSet<User>
	{
		public void Delete(User user) => Remove(user);
	}

	public class AccountPermissions
	{
		public UserSet Managers { get; } = new UserSet();
		public UserSet Users { get; } = new UserSet();
	}

	public class BankAccount : IHasID
	{
		static int lastId;

		public int Id { get; } = Interlocked.Increment(ref lastId);
		public string Name { get; set; }
		public string CreatedBy { get; set; }
		public SpecialAccountType SpecialAccount { get; set; }
		public AccountPermissions DualPermissions { get; } = new AccountPermissions();
		public Dictionary<Guid, CurrencyHolding> CurrencyHoldings { get; } = new Dictionary<Guid, CurrencyHolding>();

		/// <summary>The live holding of the currency, created empty on first use.</summary>
		public CurrencyHolding GetCurrencyHolding(Currency currency)
		{
			if (!CurrencyHoldings.TryGetValue(currency.Id, out var holding))
				CurrencyHoldings[currency.Id] = holding = new CurrencyHolding { Currency = new CurrencyHandle(currency) };
			return holding;
		}

		public float GetCurrencyHoldingVal(Currency currency) => CurrencyHoldings.TryGetValue(currency.Id, out var h) ? h.Val : 0;

		/// <summary>A negative amount subtracts.</summary>
		public void AddCurrency(Currency currency, float amount) => GetCurrencyHolding(currency).Val += amount;

		public string DisplayAmount(Currency currency) => $"{GetCurrencyHoldingVal(currency):0.##} {currency.CurrencyName}";
		public void SetName(Player player, string name) => Name = name;
		public string UILink() => Name;
		public override string ToString() => Name;
	}

	/// <summary>Creates and removes the accounts players make themselves.</summary>
	public class AccountRegistrar
	{
		public BankAccount Add(Player creator)
		{
			var name = creator.User.Name;
			return BankAccountManager.Obj.Register(new BankAccount { Name = name + "'s Account", CreatedBy = name });
		}

		public void Remove(Player remover, BankAccount account) => BankAccountManager.Obj.accounts.Remove(account);
	}

	public class BankAccountManager : Singleton<BankAccountManager>
	{
		internal readonly List<BankAccount> accounts = new List<BankAccount>();
		readonly BankAccount treasury;

		public BankAccountManager()
		{
			treasury = Register(new BankAccount { Name = "Treasury", SpecialAccount = SpecialAccountType.Treasury });
		}

		public IEnumerable<BankAccount> All => accounts;
		public AccountRegistrar BankAccounts { get; } = new AccountRegistrar();
		public BankAccount Treasury() => treasury;

		internal BankAccount Register(BankAccount account)
		{
			accounts.Add(account);
			return account;
		}

		/// <summary>The personal account every user gets.</summary>
		public BankAccount CreatePersonalAccount(User owner) => Register(new BankAccount { Name = owner.Name, CreatedBy = owner.Name });

		/// <summary>The accounts that hold the currency, with their balance.</summary>
		public List<Tuple<BankAccount, float>> GetAccountsForCurrency(Guid currencyId) =>
			accounts.Where(a => a.CurrencyHoldings.ContainsKey(currencyId))
				.Select(a => Tuple.Create(a, a.CurrencyHoldings[currencyId].Val)).ToList();
	}

	public static class AccountLedger
	{
		/// <summary>Every transaction recorded, one line each.</summary>
		public static List<string> Transactions { get; } = new List<string>();

		public static void AddTransaction(BankAccount from, BankAccount to, User user, Currency currency, float amount, string description)
		{
			lock (Transactions)
				Transactions.Add($"{from?.Name} -> {to?.Name}: {amount} {currency?.CurrencyName} by {user?.Name}: {description}");
		}
	}

	/// <summary>The contracts of the world, by id.</summary>
	public class ContractManager
	{
		int lastId;

		public Dictionary<int, string> All { get; } = new Dictionary<int, string>();

		/// <summary>World action: adds a contract and returns its id.</summary>
		public int Add(string name)
		{
			All[++lastId] = name;
			return lastId;
		}

		/// <summary>Throws for an unknown id.</summary>
		public void DestroyContract(int id)
		{
			if (!All.Remove(id))
				throw new KeyNotFoundException($"No contract with id {id}.");
		}
	}

	public static class EconomyManager
	{
		public static ContractManager Contracts { get; } = new ContractManager();
	}
}
