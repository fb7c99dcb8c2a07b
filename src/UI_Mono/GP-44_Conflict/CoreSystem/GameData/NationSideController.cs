/*
 * Keeps the ordered list of sides in a scenario and answers lookups across them: which side holds
 * a nation, unit, stack, region or name, how two sides relate, and which side comes next. Most
 * lookups scan sides in list order and return the first match, or null when none matches.
 * fromDictionary creates or merges sides by id from a "nationSides" list. updateIdModels then
 * rebuilds each side's nation list from the ids NationSide.fromDictionary recorded for saves, and
 * lets each side resolve its own references.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class NationSideController : CoreController
{
    /// <summary>
    /// List order matters: next and enemy walk it cyclically, and the sideFor lookups return the
    /// first side that matches.
    /// </summary>
    private List<NationSide> pNationSides;

    public NationSideController()
    {
        pNationSides = new List<NationSide>();
    }
    public NationSide[] toArray//retorna um array com as nações do jogo. Os lados.
    {
        get
        {
            // Returns a copy, so changes to the array do not touch the stored sides.
            return pNationSides.ToArray();
        }
    }
    public List<NationSide> toList
    {
        get
        {
            return new List<NationSide>(pNationSides);
        }
    }
    public List<Nation> toNationList//retorna nações por País, sem lados.
    {
        get
        {
            // Joins the nations of all sides in side order into a new list. updateIdModels uses
            // this list as its pool of candidates.
            List<Nation> nations = new List<Nation>();
            for (int i = 0; i < this.count; i++)
            {
                nations.AddRange(this[i].nations);
            }
            return nations;
        }
    }
    public int count
    {
        get
        {
            // Guards against a null list and reports 0 for it.
            if (pNationSides != null)
            {
                return pNationSides.Count;
            }
            return 0;
        }
    }
    public NationSide[] listNonNeutral
    {
        get
        {
            if (pNationSides == null)
            {
                return null;
            }
            List<NationSide> list = new List<NationSide>();
            int i = 0;
            int count = this.count;
            while (i < count)
            {
                if (!pNationSides[i].playable)
                {
                    list.Add(pNationSides[i]);
                }
                i++;
            }
            return list.ToArray();
        }
    }
    public NationSide[] listNeutral
    {
        get
        {
            if (pNationSides == null)
            {
                return null;
            }
            List<NationSide> list = new List<NationSide>();
            int i = 0;
            int count = pNationSides.Count;
            while (i < count)
            {
                if (pNationSides[i].playable)
                {
                    list.Add(pNationSides[i]);
                }
                i++;
            }
            return list.ToArray();
        }
    }
    public bool isNeutral(Nation nation)
    {
        NationSide nationSide = sideFor(nation);
        if (nationSide == null)
        {
            return true;
        }
        return nationSide.playable;
    }
    public void addNationSide(NationSide side)
    {
        if (side == null)
        {
            return;
        }
        // The list is recreated if null. Otherwise a side equal by id to one already stored is
        // skipped.
        if (pNationSides == null)
        {
            pNationSides = new List<NationSide>();
        }
        else if (pNationSides.Contains(side))
        {
            return;
        }
        pNationSides.Add(side);
    }
    public NationSide this[int index]//retorna o lado na posição indicada da lista.
    {
        get
        {
            // Returns null for a null list or an out-of-range index instead of throwing.
            if (pNationSides == null || index < 0 || index >= count)
            {
                return null;
            }
            return pNationSides[index];
        }
    }
    public NationSide this[Guid id]//Retorna o side com base no Guid
    {
        get
        {
            for (int i = 0; i < count; i++)
            {
                if (pNationSides[i].id == id)
                {
                    return pNationSides[i];
                }
            }
            return null;
        }
    }
    public NationSide this[Nation nation]//retorna o NationSide que contém a nação
    {
        get
        {
            return sideFor(nation);
        }
    }
    public NationSide this[UnitStack stack]//mesma coisa, mas com base em uma nação da UnitStack
    {
        get
        {
            return sideFor(stack);
        }
    }
    public NationSide this[Unit unit]//mesma coisa, mas dessa vez com unidades
    {
        get
        {
            return sideFor(unit);
        }
    }
    public int indexOf(NationSide ns)
    {
        // Compares with ==, so any instance with the same id is found; returns -1 for null or
        // absent sides.
        if (ns == null)
        {
            return -1;
        }
        for (int i = 0; i < count; i++)
        {
            if (this[i] == ns)
            {
                return i;
            }
        }
        return -1;
    }
    public NationSide sideFor(Nation nation)//Acha o lado que contém a nação.
    {
        // NationSide.contains rejects null, so a null nation falls through to a null result.
        for (int i = 0; i < count; i++)
        {
            if (pNationSides[i].contains(nation))
            {
                return pNationSides[i];
            }
        }
        return null;
    }
    public NationSide sideFor(UnitStack stack)
    {
        if (Util.isNullOrEmpty(stack))
        {
            return null;
        }
        // The side is decided by the single nation the stack reports, so mixed stacks are not
        // checked further.
        return sideFor(stack.getOneNation());
    }
    public NationSide sideFor(Unit unit)
    {
        if (unit == null)
        {
            return null;
        }
        return sideFor(unit.Nation);
    }
    public NationSide sideFor(Region region)
    {
        if (region == null)
        {
            return null;
        }
        // A region's assigned side takes precedence over the side of its owning nation.
        if (region.nationSide != null)
        {
            return region.nationSide;
        }
        return sideFor(region.nation);
    }
    public NationSide sideFor(string name)
    {
        for (int i = 0; i < count; i++)
        {
            // Exact, case-sensitive match on DisplayName; the first side in list order wins.
            if (pNationSides[i].DisplayName == name)
            {
                return pNationSides[i];
            }
        }
        return null;
    }
    public List<NationSide> sidesFor(List<Nation> nations)
    {
        // Null or empty input returns null, while a non-empty input with no matching side returns
        // an empty list. Each side appears only once.
        if (ListUtil.isNullOrEmpty(nations))
        {
            return null;
        }
        List<NationSide> list = new List<NationSide>();
        for (int i = 0; i < nations.Count; i++)
        {
            NationSide nationSide = sideFor(nations[i]);
            if (nationSide != null && !list.Contains(nationSide))
            {
                list.Add(nationSide);
            }
        }
        return list;
    }
    public Nation nationFor(Guid id)
    {
        int num = count;
        Nation nation = null;
        for (int i = 0; i < num; i++)
        {
            // Searches the sides in order and returns the first nation with the id.
            nation = pNationSides[i].nationFor(id);
            if (nation != null)
            {
                return nation;
            }
        }
        return null;
    }
    public NationSide enemy(NationSide side)
    {
        // The opponent is simply the next side in list order, wrapping around. With sides A and B,
        // A gets B and B gets A; with A, B and C, C gets A. An unknown side gives index -1 and so
        // gets the first side.
        return next(indexOf(side));
    }
    public NationSide next(int index)
    {
        // A too-large index returns the first side. Otherwise the index is advanced by one and
        // wraps to 0, so with 3 sides index 2 becomes 3 and then 0. An empty list gives null.
        if (index >= count)
        {
            return this[0];
        }
        index++;
        if (index < 0 || index >= count)
        {
            index = 0;
        }
        return this[index];
    }
    public bool sameSide(Nation nationA, Nation nationB)//Retorna se os lados das 2 nacionalidades são iguais ou não
    {
        NationSide nationSide = sideFor(nationA);
        NationSide nationSide2 = sideFor(nationB);
        // A nation with no side never counts as sharing one, even with another sideless nation.
        if (nationSide == null || nationSide2 == null)
        {
            return false;
        }
        return nationSide.id == nationSide2.id;
    }
    public bool sameSide(Nation nationA, UnitStack nationB)//retorna se a nação e a pilha são do mesmo lado ou não.
    {
        // Only the first unit's nation stands for the stack; an empty or null stack gives false.
        if (nationB == null || nationB.count == 0)
        {
            return false;
        }
        NationSide nationSide = sideFor(nationA);
        NationSide nationSide2 = sideFor(nationB[0].Nation);
        if (nationSide == null || nationSide2 == null)
        {
            return false;
        }
        return nationSide.id == nationSide2.id;
    }
    public bool sameSide(UnitStack nationA, UnitStack nationB)//retorna se os lados são compatíveis
    {
        if (nationB == null || nationB.count == 0 || nationA == null || nationA.count == 0)
        {
            return false;
        }
        NationSide nationSide = sideFor(nationA[0].Nation);
        NationSide nationSide2 = sideFor(nationB[0].Nation);
        if (nationSide == null || nationSide2 == null)
        {
            return false;
        }
        return nationSide.id == nationSide2.id;
    }
    public NationRelationType nationsRelation(NationSide nationSideA, NationSide nationSideB)
    {
        // Reads only side A's view of the relation.
        return nationSideA.relationTypeWithSide(nationSideB);
    }
    public void setRelation(NationSide nA, NationSide nB, NationRelationType relation, int turn)
    {
        if (nA == null || nB == null)
        {
            return;
        }
        if (nA.playable || nB.playable)
        {
            return;
        }
        // Writes the relation in both directions so that each side's lookup returns the same type
        // and turn.
        NationRelation obj = new NationRelation(relation, turn);
        nA.setRelationWithNation(nB, obj);
        nB.setRelationWithNation(nA, obj);
    }
    public void setRelation(NationSide nA, NationSide nB, NationRelation relation)
    {
        if (nA == null || nB == null)
        {
            return;
        }
        if (nA.playable || nB.playable)
        {
            return;
        }
        // Same two-way write as above, with a prebuilt relation.
        nA.setRelationWithNation(nB, relation);
        nB.setRelationWithNation(nA, relation);
    }
    public NationRelation nationRelation(NationSide nationSideIDA, NationSide nationSideIDB)
    {
        // A null first side gives Undefined with turn 0.
        if (nationSideIDA != null)
        {
            return nationSideIDA.relationWithSide(nationSideIDB);
        }
        return new NationRelation(NationRelationType.Undefined, 0);
    }
    public List<NationSide> relationForType(NationSide nationSide, NationRelationType relation)
    {//lista os lados que têm a relação indicada com o lado informado.
        // The given side itself matches only when the requested type is Self, because
        // relationTypeWithSide reports Self for the same id. Returns null, not an empty list, when
        // nothing matches.
        if (nationSide == null)
        {
            return null;
        }
        List<NationSide> list = null;
        int num = count;
        for (int i = 0; i < num; i++)
        {
            if (nationSide.relationTypeWithSide(pNationSides[i]) == relation)
            {
                if (list == null)
                {
                    list = new List<NationSide>();
                }
                list.Add(pNationSides[i]);
            }
        }
        return list;
    }
    public Nation nationAtIndex(NationSide ns, int index)
    {
        if (ns == null)
        {
            return null;
        }
        // Returns null for a null side or an out-of-range index.
        return ns[index];
    }
    public string[] nationsName()//Retorna os nomes dos lados.
    {
        if (pNationSides == null)
        {
            return null;
        }
        List<string> list = new List<string>();
        for (int i = 0; i < count; i++)
        {
            // Names are listed in side order, using each side's DisplayName fallback.
            list.Add(pNationSides[i].DisplayName);
        }
        return list.ToArray();
    }
    public NationSide[] nationSortedByHigherScore()//ordena os lados pela maior pontuação
    {
        if (pNationSides == null)
        {
            return null;
        }
        // Sorts a copy, so the stored order used by next and enemy is unchanged. Victory points 3,
        // 7 and 5 come out as 7, 5, 3. Array.Sort is not stable, so sides with equal points can
        // appear in any order.
        NationSide[] array = new NationSide[this.count];
        pNationSides.CopyTo(array, 0);
        Array.Sort<NationSide>(array, (NationSide p1, NationSide p2) => p2.resources.victoryPoints.CompareTo(p1.resources.victoryPoints));
        return array;
    }
    public override void reset()
    {
        pNationSides.Clear();//limpar os lados.
    }
    public override Dictionary<string, object> toDictionary()//Cria uma variavel do Dictionary para guardar informações dos nations
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        List<object> list = new List<object>();
        int num = count;
        for (int i = 0; i < num; i++)
        {
            // Each side serialises itself, and the list is stored under the same "nationSides" key
            // that fromDictionary reads.
            list.Add(this.pNationSides[i].toDictionary());
        }
        dictionary["nationSides"] = list;
        return dictionary;
    }
    public override bool fromDictionary(Dictionary<string, object> parser, bool fromSave)
    {
        // Returns false for a null parser or a missing "nationSides" key. Entries with an empty id
        // are skipped.
        if (parser == null)
        {
            return false;
        }
        List<object> list = null;
        if (parser.ContainsKey("nationSides"))//verifica se o parser contém NationSides
        {
            list = (parser["nationSides"] as List<object>);
        }
        else
        {
            return false;
        }
        NationSide nationSide = null;
        foreach (Dictionary<string, object> dictionary in list)
        {
            Guid guid = CoreModel.idFromDictionary(dictionary);
            if (!(guid == Guid.Empty))
            {
                // An existing side with the id is updated in place; a new side is added only after
                // it has loaded.
                nationSide = this[guid];
                bool flag = nationSide == null;
                if (flag)
                {
                    nationSide = new NationSide(guid);
                }
                nationSide.fromDictionary(dictionary, fromSave);
                if (flag)
                {
                    addNationSide(nationSide);
                }
            }
        }
        return true;
    }
    public override void updateIdModels(ScenarioController sc, bool fromSave)
    {
        // The pool is gathered before any side is cleared, so it holds every nation currently
        // assigned to any side.
        List<Nation> nations = toNationList;
        int count = this.count;
        for (int i = 0; i < count; i++)
        {
            NationSide side = this[i];
            if (!(side == null))
            {
                // Only sides loaded from a save carry ids. Their nation list is rebuilt in saved
                // order, and ids with no match in the pool are dropped.
                if (!ListUtil.isNullOrEmpty(side.nationsFromSave))
                {
                    side.clear();
                    int j = 0;
                    while (j < side.nationsFromSave.Count)
                    {
                        Nation nation = nations.Where((Nation n) => n.id == side.nationsFromSave[j]).FirstOrDefault<Nation>();
                        if (nation != null)
                        {
                            side.addNation(nation);
                            // A claimed nation leaves the pool, so a later side listing the same
                            // id cannot take it too.
                            nations.Remove(nation);//assegurando que não tenha duplicados na lista.
                        }
                        j++;
                    }
                    // Clearing the saved ids means a later call will not rebuild this side again.
                    side.clearNationsFromSave();
                }
                // Every non-null side then resolves its own nations and modifiers, whether or not
                // it came from a save.
                side.updateIdModels(sc);
            }
        }
    }
}
