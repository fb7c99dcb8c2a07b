/*
 * Wraps a List of Region with null-tolerant access, implicit bool and int conversions, and
 * operators that build new lists. Nearly all constructors copy their input, and +, -, reversed and
 * clone return fresh RegionLists holding the same Region references. Equality compares region ids
 * in order. The filter methods return new lists in the original order, and updateIdModels swaps
 * each entry for the instance a ScenarioController holds under the same id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class RegionList : IEnumerable
{
	#region VARIABLES

	/// <summary>
	/// Backing list. Every constructor here sets it to a non-null list.
	/// </summary>
	protected List< Region > pRegions { get; set; }

	#endregion


	#region PROPERTIES

	/// <summary>
	/// Returns a new list on each call, so changing the result leaves this RegionList unchanged.
	/// </summary>
	public List< Region > toList {
		get {
			if( pRegions == null ) return null;

			return new List< Region >( pRegions );
		}
	}

	/// <summary>
	/// Also a copy: writing into the array does not touch the wrapped list.
	/// </summary>
	public Region[] toArray {
		get {
			if( pRegions == null ) return null;

			return pRegions.ToArray();
		}
	}

	/// <summary>
	/// Reads 0 when there is no backing list. The implicit int conversion and count both go through
	/// this.
	/// </summary>
	public int Count {
		get { return pRegions == null ? 0 : pRegions.Count; }
	}
	public int count { get { return Count; } }

	#endregion


	#region CONSTRUCTORS

	public RegionList()
	{
		pRegions = new List< Region >();
	}
	
	public RegionList( IEnumerable< Region > regions )
	{
		if( regions == null )
		{
			pRegions = new List< Region >();
			return;
		}

		pRegions = new List< Region >( regions );
	}

	public RegionList( int count )
	{
		// count is only a capacity hint. Zero or negative values fall back to 4, and the list
		// starts empty either way.
		pRegions = new List< Region >( (count > 0 ? count : 4) );
	}

	public RegionList( List< Region > list )
	{
		if( list == null )
		{
			pRegions = new List< Region >();
			return;
		}

		pRegions = new List< Region >( list );
	}

	public RegionList( RegionList list )
	{
		// Uses the implicit bool conversion, so both a null list and an empty one give a new empty
		// list.
		if( ! list )
		{
			pRegions = new List< Region >();
			return;
		}

		// toList already copies, so this copies twice; the Region objects themselves are shared.
		pRegions = new List< Region >( list.toList );
	}

	public RegionList( Region region )
	{
		// A null region gives an empty list, not a list holding null.
		if( region == null ) pRegions = new List< Region >();
		else
		pRegions = new List< Region > { region };
	}

	#endregion


	#region ADDITIONAL PROPERTIES

	public Region last {
		get {
			// Reads through the int indexer; an empty list gives null.
			return ( Count == 0 ? null : this[ Count-1 ] );
		}
	}

	public Region secondToLast {
		get {
			// With fewer than two regions this is null. For example, [A, B, C] gives B.
			return ( Count < 2 ? null : this[ Count-2 ] );
		}
	}

	#endregion


	#region ADDITIONAL METHODS

	public bool contains( Region region )
	{
		// Uses List.Contains, so the match is by Region equality, not by id.
		return ( pRegions != null && pRegions.Contains( region ) );
	}

	public int RemoveAll( Predicate< Region > match )
	{
		// Returns how many regions the predicate removed.
		return pRegions.RemoveAll( match );
	}

	public void clear()
	{
		pRegions.Clear();
	}

	#endregion


	#region OPERATORS

	/// <summary>
	/// Linear search that returns the first region with this id, or null if none matches.
	/// </summary>
	public Region this[ Guid id ]
	{
		get
		{
			int count = Count;
			for( int i=0; i<count; i++ )
			{
				if( pRegions[ i ].id == id ) return pRegions[ i ];
			}

			return null;
		}
	}

	public Region this[ int index ]
	{
		get {
			// (int)this is Count. Out-of-range reads give null instead of throwing.
			if( index < 0 || index >= (int)this ) return null;

			return pRegions[ index ];
		}
		set {
			// Out-of-range writes are ignored, so this setter never grows the list.
			if( index < 0 || index >= (int)this ) return;
			
			pRegions[ index ] = value;
		}
	}

	public int this[ Region region ]
	{
		get {
			if( pRegions == null ) return -1;

			// Returns -1 when the region is absent.
			return pRegions.IndexOf( region );
		}
	}

	/// <summary>
	/// Compares names with surrounding whitespace trimmed, so " Paris " matches "Paris". Null
	/// entries are skipped.
	/// </summary>
	public Region this[ string name ]
	{
		get {
			if( pRegions == null ) return null;

			int region_count = Count;
			Region region = null;
			for( int i = 0; i < region_count; i++ )
			{
				region = pRegions[ i ];
				// next iteration if it is null
				if( region == null ) continue;

				if( region.name.Trim() == name.Trim() )
				{
					return pRegions[ i ];
				}
			}

			return null;
		}
		set {
			// On an empty list this does nothing. Otherwise it replaces only the first region
			// whose trimmed name matches and never adds one.
			if( ! this ) return;

			int region_count = (int)this;
			Region region = null;
			for( int i = 0; i < region_count; i++ )
			{
				region = pRegions[ i ];
				// next iteration if it is null
				if( region == null ) continue;

				if( region.name.Trim() == name.Trim() )
				{
					pRegions[ i ] = value;
					return;
				}
			}
		}
	}

	#endregion


	#region METHODS

	/// <summary>
	/// Reverses in place. Use reversed for a copy.
	/// </summary>
	public void reverse()
	{
		pRegions.Reverse();
	}

	public RegionList reversed()
	{
		// Copies first, so the original order is untouched.
		RegionList list = new RegionList( this );
		list.reverse();

		return list;
	}

	/// <summary>
	/// Shallow copy: both lists hold the same Region objects.
	/// </summary>
	public RegionList clone()
	{
		return new RegionList( this );
	}

	public static implicit operator bool( RegionList x )
	{
		// True only for a non-null, non-empty list, so `if (list)` also rejects empty lists.
		return ( x != null && x.Count != 0 );
	}

	public static implicit operator int( RegionList x )
	{
		// Null and empty both convert to 0. This is what lets index checks compare against
		// `(int)this`.
		return (x ? x.Count : 0);
	}

	/// <summary>
	/// Lists are equal when they have the same count and the same region ids at each position. For
	/// example, [A, B] and [B, A] are not equal.
	/// </summary>
	public static bool operator == ( RegionList uA, RegionList uB )
	{
		// If both are null, or both are same instance, return true.
		if( ReferenceEquals( uA, uB ) )
		{
			return true;
		}

		// If one is null, but not both, return false.
		if( ((object)uA == null) || ((object)uB == null) )
		{
			return false;
		}

		if( uA.Count != uB.Count ) return false;
		
		int region_count = uA.Count;
		for( int i=0; i<region_count; i++ )
		{
			if( uA[i].id != uB[i].id ) return false;
		}

		return true;
	}

	/// <summary>
	/// Same id-by-position comparison, with a plain List on the left. Equals relies on this
	/// overload.
	/// </summary>
	public static bool operator == ( List< Region > uA, RegionList uB )
	{
		// If both are null, or both are same instance, return true.
		if( ReferenceEquals( uA, uB ) )
		{
			return true;
		}

		// If one is null, but not both, return false.
		if( ((object)uA == null) || ((object)uB == null) )
		{
			return false;
		}

		if( uA.Count != uB.Count ) return false;
		
		int region_count = uA.Count;
		for( int i=0; i<region_count; i++ )
		{
			if( uA[i].id != uB[i].id ) return false;
		}

		return true;
	}

	public static bool operator != ( RegionList uA, RegionList uB )
	{
		return ! ( uA == uB );
	}

	public static bool operator != ( List< Region > uA, RegionList uB )
	{
		return ! ( uA == uB );
	}

	/// <summary>
	/// Neither operand changes. Both null gives null, one null gives a copy of the other, and
	/// otherwise B is appended to a copy of A with duplicates kept.
	/// </summary>
	public static RegionList operator + ( RegionList uA, RegionList uB )
	{
		if( uA == null && uB == null ) return null;

		RegionList new_list;
		if( uA == null ) new_list = new RegionList( uB );
		else if( uB == null ) new_list = new RegionList( uA );
		else
		{
			new_list = new RegionList( uA );
			new_list.add( uB );
		}

		return new_list;
	}

	/// <summary>
	/// A null list plus a region gives a one-element list, and a null region gives a plain copy.
	/// </summary>
	public static RegionList operator + ( RegionList uA, Region uB )
	{
		if( uA == null && uB == null ) return null;

		RegionList new_list;
		if( uA == null ) new_list = new RegionList( uB );
		else if( uB == null ) new_list = new RegionList( uA );
		else
		{
			new_list = new RegionList( uA );
			new_list.add( uB );
		}

		return new_list;
	}

	/// <summary>
	/// Removes only the first occurrence: [A, B, A] minus A gives [B, A].
	/// </summary>
	public static RegionList operator - ( RegionList uA, Region uB )
	{
		if( uA == null ) return null;

		RegionList new_list;
		if( uB == null ) new_list = new RegionList( uA );
		else
		{
			new_list = new RegionList( uA );
			new_list.remove( uB );
		}

		return new_list;
	}

	/// <summary>
	/// Each region in uB removes one match from the copy. For example, [A, A, B] minus [A] gives
	/// [A, B].
	/// </summary>
	public static RegionList operator - ( RegionList uA, RegionList uB )
	{
		if( uA == null ) return null;

		RegionList new_list;
		if( uB == null ) new_list = new RegionList( uA );
		else
		{
			new_list = new RegionList( uA );
			new_list.remove( uB );
		}

		return new_list;
	}

	/// <summary>
	/// Compares the wrapped list with u by id and position. A u that is not a RegionList throws
	/// from the cast.
	/// </summary>
	public override bool Equals( object u )
	{
		if( u == null ) return false;

		return pRegions == (RegionList)u;
	}

	public override int GetHashCode()
	{
		return pRegions.GetHashCode();
	}

	/// <summary>
	/// Null regions are ignored. Returning this allows calls to be chained.
	/// </summary>
	public RegionList add( Region region )
	{
		if( region == null ) return this;

		if( pRegions == null ) pRegions = new List< Region >();

		pRegions.Add( region );
		return this;
	}

	public RegionList add( List< Region > regions )
	{
		// Skips when regions is null or empty, so AddRange never sees null.
		if( regions.isNullOrEmpty() ) return this;

		if( pRegions == null ) pRegions = new List< Region >();

		pRegions.AddRange( regions );
		return this;
	}

	/// <summary>
	/// Unlike the other add overloads, this returns nothing.
	/// </summary>
	public void add( RegionList regions )
	{
		if( regions.isNullOrEmpty() ) return;

		if( pRegions == null ) pRegions = new List< Region >();

		pRegions.AddRange( regions.toList );
	}

	public bool remove( Region region )
	{
		return pRegions.Remove( region );
	}

	/// <summary>
	/// Walks uB from its last index down, removing one occurrence per entry. Returns true if at
	/// least one removal succeeded, and false for a null or empty argument.
	/// </summary>
	public bool remove( RegionList regionList )
	{
		if( regionList.isNullOrEmpty() ) return false;

		bool result  = false;
		for( int i = regionList - 1; i >= 0; i-- )
		{
			result |= remove( regionList[ i ] );
		}

		return result;
	}

	public void removeAt( int index )
	{
		// Invalid indices are ignored rather than throwing.
		if( Count == 0 || index >= (int)this || index < 0 ) return;

		pRegions.RemoveAt( index );
	}

	#endregion

	#region ADDITIONAL METHODS

	/// <summary>
	/// A null side gives null, not an empty list. inStructure is passed straight through to
	/// Region.hasUnits.
	/// </summary>
	public RegionList withUnitAllied( NationSide side, bool inStructure = false )
	{
		if( side == null ) return null;

		RegionList regionList = new RegionList();
		int region_count = Count;
		for( int i=0; i<region_count; i++ )
		{
			if( this[i].hasUnits( side, inStructure ) ) regionList.add( this[ i ] );
		}

		return regionList;
	}

	/// <summary>
	/// Same pattern as withUnitAllied, using Region.hasEnemyUnits.
	/// </summary>
	public RegionList withUnitEnemy( NationSide side, bool inStructure = false )
	{
		if( side == null ) return null;

		RegionList regionList = new RegionList();
		int region_count = Count;
		for( int i=0; i<region_count; i++ )
		{
			if( this[i].hasEnemyUnits( side, inStructure ) ) regionList.add( this[ i ] );
		}

		return regionList;
	}

	/// <summary>
	/// Keeps the regions the side does not contain. A null side gives null.
	/// </summary>
	public RegionList withoutNationSide( NationSide nationSide )
	{
		if( nationSide == null ) return null;

		RegionList regionList = new RegionList();

		for( int i = 0, count = Count; i < count; i++ )
		{
			if( !nationSide.contains( pRegions[i] ) ) regionList.add( pRegions[i] );
		}

		return regionList;
	}

	public RegionList withNationSide( NationSide nationSide )
	{
		if( nationSide == null ) return null;

		RegionList regionList = new RegionList();
		int count = (int)this;
		for( int i = 0; i < count; i++ )
		{
			// Each += replaces regionList with a new copy that also holds this region. The
			// resulting content is the same as add.
			if( nationSide.contains( pRegions[i] ) ) regionList += pRegions[ i ];
		}

		return regionList;
	}

	public RegionList withoutNation( Nation nation )
	{
		// Unlike the other filters, this returns null only when there is no backing list. A null
		// nation keeps every region whose nation is not null.
		if( pRegions == null ) return null;

		RegionList regionList = new RegionList();

		int region_count = Count;
		for( int i=0; i<region_count; i++ )
		{
			if( pRegions[ i ].nation != nation ) regionList.add( pRegions[ i ] );
		}

		return regionList;
	}
	
	public RegionList regionsWithNoSide()
	{
		RegionList regionList = new RegionList();

		int region_count = Count;
		for( int i=0; i<region_count; i++ )
		{
			// Keeps regions whose nationSide is null.
			if( pRegions[ i ].nationSide == null ) regionList.add( this[ i ] );
		}

		return regionList;
	}

	public RegionList withPort()
	{
		RegionList regionList = new RegionList();
		int region_count = Count;
		for( int i=0; i<region_count; i++ )
		{
			if( this[i].hasPort ) regionList.add( pRegions[ i ] );
		}

		return regionList;
	}

	public RegionList withAirport()
	{
		RegionList regionList = new RegionList();
		int region_count = Count;
		for( int i=0; i<region_count; i++ )
		{
			if( this[i].hasAirport ) regionList.add( pRegions[ i ] );
		}

		return regionList;
	}

	public RegionList withStructureForSide( NationSide side )
	{
		if( side == null ) return null;

		RegionList list = new RegionList();
		
		Structure structure = null;
		int region_count = (int)this;
		for( int i=0; i<region_count; i++ )
		{
			structure = pRegions[ i ].structure;
			// Regions without a structure are left out here and in withStructureNotForSide. A
			// region is kept when the side contains its structure's nation.
			if( structure != null && side.contains( structure.Nation ) )
				list += pRegions[ i ];
		}

		return list;
	}

	public RegionList withStructureNotForSide( NationSide side )
	{
		if( side == null ) return null;

		RegionList list = new RegionList();
		
		Structure structure = null;
		int region_count = (int)this;
		for( int i=0; i<region_count; i++ )
		{
			structure = pRegions[ i ].structure;
			// The opposite test on the same structure: a structure whose nation is outside the
			// side.
			if( structure != null && ! side.contains( structure.Nation ) )
				list += pRegions[ i ];
		}

		return list;
	}

	#endregion

	#region INTERFACE

	/// <summary>
	/// Non-generic enumerator, so foreach gives object items unless the loop variable is typed as
	/// Region.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		return pRegions.GetEnumerator();
	}

	#endregion


	#region UPDATE ID MODELS

	public void updateIdModels( ScenarioController sc )
	{
		// Does nothing without a controller or a backing list.
		if( sc == null || pRegions == null ) return;

		int count = Count;
		List< Region > updatedList = new List< Region >();

		for( int i = 0; i < count; i++)
		{
			Region entry = this[ i ];
			if( entry == null ) continue;

			// Update the entry to the values in the Scenario Controller.
			entry = sc.Regions[ entry.id ];
			// Null entries and ids the controller no longer resolves are dropped, so the list can
			// shrink.
			if( entry != null ) updatedList.Add( entry );
		}

		// Swaps in a new backing list. Copies taken earlier through toList still hold the old
		// Region objects.
		pRegions = updatedList;
	}

	#endregion


	#region PRINTING

	public override string ToString()
	{
		System.Text.StringBuilder result = new System.Text.StringBuilder();

		int count = Count;
		// An empty list gives an empty string. Otherwise the names are joined with ", ".
		if( count == 0 ) return string.Empty;

		result.AppendFormat( "{0}", this[ 0 ].name );
		for( int i=1; i<count; i++ )
		{
			if( this[ i ] == null )
			{
				result.AppendFormat( "null, " );
				continue;
			}
			result.AppendFormat( "{0}{1}", ", ", this[ i ].name );
		}

		return result.ToString();
	}

	#endregion
}
