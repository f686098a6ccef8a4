using System;
using System.Collections;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// This class holds a list of ZoneColor objects.
	/// </summary>
	public class ZoneColorList : CollectionBase
	{
		/// <summary>
		/// This adds a ZoneColor to this list.
		/// </summary>
		/// <param name="item">The ZoneColor object to add.</param>
		/// <returns>The index at which the item was added.</returns>
		public int Add( ZoneColor item )
		{
			// CollectionBase.List takes any object, so a null item is accepted and later breaks
			// lookups by name.
			return List.Add( item );
		}
		
		/// <summary>
		/// This little bugger inserts the ZoneColor object to the
		/// specified zero-based index.
		/// </summary>
		/// <param name="index">The zero-based index of the location in the list to
		/// add the ZoneColor object.</param>
		/// <param name="item">The ZoneColor object to insert.</param>
		public void Insert( int index, ZoneColor item )
		{
			List.Insert( index, item );
		}
		
		/// <summary>
		/// This removes the ZoneColor object from this ZoneColorList object.
		/// </summary>
		/// <param name="item">The ZoneColor object to remove.</param>
		public void Remove( ZoneColor item )
		{
			List.Remove( item );
		}
		
		/// <summary>
		/// This determines whether the ZoneColor object is contained
		/// in this ZoneColorList object.
		/// </summary>
		/// <param name="item">The ZoneColor object to check for</param>
		/// <returns>Returns true if the item exists, false otherwise.</returns>
		public bool Contains( ZoneColor item )
		{
			// This compares references, because ZoneColor does not override Equals, so two
			// separate objects with the same zone and colour count as different.
			return List.Contains( item );
		}
		
		/// <summary>
		/// Determines the zero-based index of the specified ZoneColor object in 
		/// this ZoneColorList object.
		/// </summary>
		/// <param name="item">The ZoneColor object for which to find the index of.</param>
		/// <returns>Returns the index of the ZoneColor object, or -1 if it could 
		/// not be found.</returns>
		public int IndexOf( ZoneColor item )
		{
			return List.IndexOf( item );
		}
		
		/// <summary>
		/// This determines the zero-based index of a ZoneColor object with the
		/// specified name in this ZoneColorList object.
		/// </summary>
		/// <param name="name">The name of the ZoneColor to look for</param>
		/// <returns>The zero-based index of the specified ZoneColor, otherwise 
		/// -1 if the ZoneColor could not be found.</returns>
		public int IndexOf( string name )
		{
			int retVal = -1;
			bool found = false;
			// The loop stops at the first match, so if two entries differ only in case, the
			// earlier one wins.
			for( int i=0; ( ( i < List.Count ) && ( !found ) ); i++ )
			{
				// Both sides are lower-cased, so "Keyboard" matches "keyboard"; a null name or a
				// null entry throws NullReferenceException here.
				found = ( ( ZoneColor )List[ i ] ).ZoneName.ToLower() == name.ToLower();
				if( found )
					retVal = i;
			}
			return retVal;
		}
		
		/// <summary>
		/// Copies the entire ZoneColorList to a compatible one
		/// dimensional Array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one dimensional Array that is the destination of 
		/// the elements copied from ZoneColorList. The Array must have zero based indexing.</param>
		/// <param name="index">The zero based index in array at which copying begins.</param>
		public void CopyTo( ZoneColor[] array, int index )
		{
			List.CopyTo( array, index );
		}
		
		/// <summary>
		/// Default indexer, which can be used to iterate through the
		/// ZoneColorList items by index.
		/// </summary>
		public ZoneColor this[ int index ]  
		{
			get
			{
				return ( ZoneColor )List[index];
			}
			
			set
			{
				// Setting an entry directly allows duplicate zone names, and lookups by name then
				// find only the first of them.
				List[index] = value;
			} 
		}
		
		/// <summary>
		/// Indexer which can be used to access the
		/// ZoneColorList items by zone name.
		/// </summary>
		public ZoneColor this[ string name ]  
		{
			get
			{
				// An empty list gives -1 here, so a lookup by name then takes the not-found path.
				int index = this.IndexOf( name );
				if( index > -1 )
					return ( ZoneColor )List[ index ];
				else
				{
					// The localized text is expected to hold a {0} placeholder, which
					// string.Format fills with the zone name that was asked for.
					string message = LocalizationManager.GetString( "ItemNotFoundError", "The item '{0}' does not exist in the list." );
					throw( new ItemNotFoundException( string.Format( message, name ) ) );
				}
			}
			
			set
			{
				// The setter replaces an entry only when the zone name already exists; it never
				// adds a new one, and the new value's own ZoneName is not checked against name.
				int index = this.IndexOf( name );
				if( index > -1 )
					List[ index ] = value;
				else
				{
					string message = LocalizationManager.GetString( "ItemNotFoundError", "The item '{0}' does not exist in the list." );
					throw( new ItemNotFoundException( string.Format( message, name ) ) );
				}
			}
		}
	}
}
