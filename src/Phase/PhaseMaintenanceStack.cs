using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack d'éléments pour le payement des maintenances
/// </summary>
public class MaintenanceStack
{
	public int cost { get; protected set; }
	public UnitStack stack { get; protected set; }
	public bool paid { get; set; }
	public bool disbanded { get; set; }

	public MaintenanceStack(UnitStack stack, bool logisticBonus = false) : base()
	{
		this.stack = stack;
		cost = PhaseMaintenance.maintenanceCost(stack, logisticBonus);
		// A cost of zero or less starts as already paid.
		paid = cost <= 0;
		disbanded = false;
	}

	/// <summary>
	/// Récupère le domaine de la stack contenue
	/// </summary>
	public DomainType domain
	{
		get
		{
			if(!Util.isNullOrEmpty(stack))
				return stack.mainMoveDomain;
			// An empty or null stack has no domain.
			return DomainType.None;
		}
	} 

	/// <summary>
	/// Nombre de pas à disband pour la stack
	/// </summary>
	/// <returns>Nombre de pas</returns>
	public int disbandCount()
	{
		return PhaseMaintenance.disbandCount(stack);
	}
}

/// <summary>
/// Liste de stack de maintenance
/// </summary>
public class MaintenanceStackList
{
	private List<MaintenanceStack> pStacks;

	public CommonDelegates.UnitDelegate disbandPenalty;

	/// <summary>
	/// Copie une liste avec la liste spécifiée
	/// </summary>
	/// <param name="stacks"></param>
	public void set(List<MaintenanceStack> stacks)
	{
		// The list is stored as given, not copied, so later changes to it show here.
		pStacks = stacks;
	}

	/// <summary>
	/// Récupère les éléments sous forme de liste
	/// </summary>
	/// <returns>Liste d'éléments</returns>
	public UnitStackList toStackList()
	{
		UnitStackList stackList = null;
		int count = (ListUtil.isNullOrEmpty(pStacks) ? 0 : pStacks.Count);
		// Returns null rather than an empty list when there are no entries.
		if(count != 0) stackList = new UnitStackList();
		for(int i = 0; i < count; i++)
			stackList.addStack(pStacks[i].stack);

		return stackList;
	}

	/// <summary>
	/// Nombre de stacks dans la liste
	/// </summary>
	public int stackCount { get { return (ListUtil.isNullOrEmpty(pStacks) ? 0 : pStacks.Count); } }

	/// <summary>
	/// Nombre totale d'unités dans la liste
	/// </summary>
	public int unitCount()
	{
		int count = 0;
		for(int i = 0, ic = stackCount; i < ic; i++)
			count += this[i].stack.count;
		return count;
	}

	/// <summary>
	/// Récupère une stack dans la liste
	/// </summary>
	public MaintenanceStack this[int index]
	{
		get
		{
			// An index out of range returns null instead of throwing.
			if(index < 0 || index >= stackCount) return null;
			return pStacks[index];
		}
	}

	public int totalCost()
	{
		int cost = 0;
		// Sums paid and unpaid entries alike.
		for(int i = 0, ic = stackCount; i < ic; i++) cost += pStacks[i].cost;
		return cost;
	}

	public int totalPaid()
	{
		int cost = 0;
		for(int i = 0, ic = stackCount; i < ic; i++)
			if(pStacks[i].paid) cost += pStacks[i].cost;
		return cost;
	}

	public int totalUnpaid()
	{
		int cost = 0;
		for(int i = 0, ic = stackCount; i < ic; i++)
			if(!pStacks[i].paid) cost += pStacks[i].cost;
		return cost;
	}

	/// <summary>
	/// Récupère la maintenance d'une stack
	/// </summary>
	/// <param name="stack">Stack dont la maintenance est voulue</param>
	/// <returns>Maintenance de la stack</returns>
	public MaintenanceStack maintenanceStackFor(UnitStack stack)
	{
		if(Util.isNullOrEmpty(stack)) return null;

		// Matches with Equals and returns the first hit; null when nothing matches.
		for(int i = 0, ic = stackCount; i < ic; i++)
			if(this[i].stack.Equals(stack)) return this[i];

		return null;
	}

	/// <summary>
	/// Test si tous les éléments de la liste ont été payés
	/// </summary>
	/// <returns>Vrai si tout est payé</returns>
	public bool paid()
	{
		for(int i = 0, ic = stackCount; i < ic; i++)
			if(!this[i].paid) return false;
		return true;
	}

	/// <summary>
	/// Met à jour l'état de payement pour toute la liste
	/// </summary>
	/// <param name="state">Valeur de payement</param>
	public void setPaid(bool state = true)
	{
		for(int i = 0, ic = stackCount; i < ic; i++)
			this[i].paid = state;
	}

	/// <summary>
	/// Met à jour l'état de payement pour une stack de la liste
	/// </summary>
	/// <param name="stack">Stack dont l'état doit être modifié</param>
	/// <param name="state"></param>
	public void setPaid(UnitStack stack, bool state = true)
	{
		for(int i = 0, ic = stackCount; i < ic; i++)
		{
			if(this[i].stack.Equals(stack))
			{
				this[i].paid = state;
				break;
			}
		}
	}

	/// <summary>
	/// Ajoute une stack dans la liste
	/// </summary>
	/// <param name="stack">Stack à ajouter</param>
	public void add(MaintenanceStack stack)
	{
		if(stack == null) return;
		// The list is created on first add; a null entry is ignored.
		if(ListUtil.isNullOrEmpty(pStacks)) pStacks = new List<MaintenanceStack>();
		pStacks.Add(stack);
	}

	/// <summary>
	/// Supprime tous les elements de la liste
	/// </summary>
	public void clear()
	{
		if(ListUtil.isNullOrEmpty(pStacks)) return;
		pStacks.Clear();
	}


	/// <summary>
	/// Marque un objet comme devant être disband
	/// </summary>
	public void markAsDisband()
	{
		// Marks each entry's whole stack; the marker lasts until the next phase.
		for(int i = 0, ic = stackCount; i < ic; i++)
			this[i].stack.AddModifier(new Modificator(ModificatorEffectType.Disbanded, ModificatorType.Malus, ModificatorDurationType.NextPhase, "Disband", 0, GamePhaseType.Maintenance));
	}

	/// <summary>
	/// Marque une unité comme devant être disband
	/// </summary>
	public void markAsDisband(UnitStack stack)
	{
		for(int i = 0, ic = stack.count; i < ic; i++)
			stack.AddModifier(new Modificator(ModificatorEffectType.Disbanded, ModificatorType.Malus, ModificatorDurationType.NextPhase, "Disband", 0, GamePhaseType.Maintenance));
	}

	/// <summary>
	/// Test si au moins une unité a reçu le marquage disband
	/// </summary>
	/// <returns></returns>
	public bool hadDisband()
	{
		for(int i = 0, ic = stackCount; i < ic; i++)
		{
			if(this[i].disbanded) return true;
		}
		return false;
	}

	public void applyDisband()
	{
		// Without a penalty delegate nothing happens, and the Disbanded markers stay in place.
		if(disbandPenalty == null) return;

		int count = stackCount;
		UnitStack units = null;
		int uCount = 0;
		for(int i = 0; i < count; i++)
		{
			units = this[i].stack.unitsWithModificator(ModificatorEffectType.Disbanded);
			uCount = units.count;
			for(int j = 0; j < uCount; j++)
			{
				// The penalty is applied first, then the marker is removed, so a second call does
				// not punish the same unit again.
				disbandPenalty(units[j]);
				units[j].RemoveModifiers(ModificatorEffectType.Disbanded);
			}
		}
	}
}
