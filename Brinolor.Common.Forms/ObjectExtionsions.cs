/*
 * Extension methods that turn objects and sequences into text, putting a placeholder in place of
 * null, and that split a sequence into groups at separator items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor
{
	public static class ObjectExtionsions
	{
		public static string ToStringSafe( this object t_o_Object, string t_lp_NullString = "(null)" )
		{
			if( t_o_Object != null )
				return t_o_Object.ToString( );
			return t_lp_NullString;
		}

		public static string ToStringArray( this System.Collections.IEnumerable t_o_Array, string t_lp_Separator = " ", string t_lp_NullString = "(null)" )
		{
			if( t_o_Array == null )
				return t_lp_NullString;

			System.Text.StringBuilder sb = new System.Text.StringBuilder( );
			foreach( object s in t_o_Array )
			{
				sb.Append( s.ToStringSafe( ) );
				// The separator follows every item, including the last, so {1, 2} gives "1 2 ".
				sb.Append( t_lp_Separator );
			}

			return sb.ToString( );
		}

		/// <summary>
		/// Separator items are dropped. A positive count limits how many groups are yielded at
		/// separators, after which enumeration stops.
		/// </summary>
		public static IEnumerable<IEnumerable<TSource>> Split<TSource>( this IEnumerable<TSource> source, System.Func<TSource, bool> partitionBy, bool removeEmptyEntries = false, int count = -1 )
		{
			var partition = new List<TSource>( );
			int inversedCounter = 0;

			foreach( var item in source )
			{
				if( partitionBy( item ) )
				{
					// When empty entries are kept, two adjacent separators yield an empty group.
					if( !removeEmptyEntries || partition.Count > 0 )
					{
						yield return partition.ToArray( );
						partition.Clear( );

						if( count > 0 && ++inversedCounter == count )
							yield break;
					}
				}
				else
				{
					partition.Add( item );
				}
			}

			// A trailing separator therefore adds no empty final group.
			if( partition.Count > 0 )
				yield return partition.ToArray( );
		}
	}
}
