/*
 * Decides once per turn, by dice roll, whether the condition holds. Each parsed range pairs a turn
 * window with a dice window. Every range covering the current turn gets its own roll, and the
 * first roll inside its dice window makes the result true. The result is cached until
 * OnTurnChanged clears it, so repeated calls within a turn agree.
 */
using System.Collections.Generic;

public struct RandomCondRange
{
	public int firstTurn;
	public int lastTurn;
	public int minDice;
	public int maxDice;

	public bool fromDictionary(Dictionary<string, object> dict)
	{
		if (dict == null)
		{
			return false;
		}

		// Missing keys keep the field's current value, which for a new range is 0.
		firstTurn = ParserUtil.GetInt32(dict, "firstTurn", firstTurn);
		lastTurn = ParserUtil.GetInt32(dict, "lastTurn", lastTurn);
		minDice = ParserUtil.GetInt32(dict, "minDice", minDice);
		maxDice = ParserUtil.GetInt32(dict, "maxDice", maxDice);

		return true;
	}
}

public class RandomCond : GameEventCondition
{
    public List<RandomCondRange> ranges { get; protected set; }		//!< List of ranges where chances of ocurrence are different
	
	public bool testedForCurrentTurn;
	public bool lastTestResult;
	
    public RandomCond()
    {
	    ranges = new List<RandomCondRange>();
    }

	public override void OnTurnChanged()
	{
		testedForCurrentTurn = false;
		lastTestResult = false;
	}
	
    public override bool fromDictionary(Dictionary<string, object> dict)
    {
	    if (dict == null)
	    {
		    return false;
	    }
	    
	    base.fromDictionary(dict);

	    if (dict.ContainsKey("ranges"))
	    {
		    List<object> rangesObject = dict["ranges"] as List<object>;
		    for (int i = 0; i < rangesObject.Count; ++i)
		    {
			    RandomCondRange rRange = new RandomCondRange();
			    // Entries that are not dictionaries fail here and are skipped.
			    if (rRange.fromDictionary(rangesObject[i] as Dictionary<string, object>))
			    {
				    ranges.Add(rRange);
			    }
		    }
	    }

	    return true;
    }

    public override bool evaluate(NationSide cardSide, ScenarioController sc, BattleController bc)
    {
	    // An empty range list returns false without caching anything.
	    if (ListUtil.isNullOrEmpty(ranges))
	    {
		    return false;
	    }
	    
	    if (testedForCurrentTurn)
	    {
		    return lastTestResult;
	    }
	    
	    bool result = false;
	    
	    // Go thru each range
	    for(int r = 0; r < ranges.Count; ++r)
	    {
		    RandomCondRange range = ranges[r];

		    // Is it applicable in the current turn?
		    if (sc.CurrentTurn >= range.firstTurn && sc.CurrentTurn <= range.lastTurn)
		    {
			    // Roll the dice and check condition for this range
			    int dice = SystemUtil.randomRange(0, sc.DiceMaxValue);
			    if (dice >= range.minDice && dice <= range.maxDice)
			    {
				    result = true;
				    // Once a roll succeeds, later ranges are not rolled.
				    break;
			    }
		    }
	    }
	    
	    // A false result is cached too, so a failed roll is not retried until OnTurnChanged.
	    testedForCurrentTurn = true;
	    lastTestResult = result;
	    return result;
    }
}
