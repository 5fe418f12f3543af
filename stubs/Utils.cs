/* Stand-in for the web runtime's utilities: strings, numbers, the event log, and the JSON of
   structured types (SDTs) and their collections. JSON names are the gxTpr_ suffixes in lower case. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using GeneXus.Application;
namespace GeneXus.Utils {
   public static class StringUtil
   {
      public static string RTrim( string value ) => value.TrimEnd( );

      public static string Trim( string value ) => value.Trim( );

      public static string Lower( string value ) => value.ToLowerInvariant( );

      public static int StrCmp( string left, string right ) => String.CompareOrdinal( left, right );

      public static bool StartsWith( string value, string prefix ) => value.StartsWith( prefix, StringComparison.Ordinal );

      /* %1 .. %9 become the parameters. */
      public static string Format( string value, params string[] parameters )
      {
         for ( int i = 0 ; i < parameters.Length ; i++ )
         {
            value = value.Replace( "%" + ( i + 1 ), parameters[i] );
         }
         return value;
      }
   }

   public static class NumberUtil
   {
      public static decimal Val( string value, string decimalPoint ) =>
         Decimal.TryParse( value.Trim( ).Replace( decimalPoint, "." ), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal number ) ? number : 0;
   }

   public static class GXUtil
   {
      public static void SaveToEventLog( string source, Exception exception ) => Console.Error.WriteLine( source + ": " + exception );
   }

   public abstract class GxUserType
   {
      /// <summary>
      /// Both flags are ignored in this stub, which always writes every gxTpr_ member; in the
      /// runtime, includeState and includeNonInitialized decide whether state data and unset
      /// members are written.
      /// </summary>
      public string ToJSonString( bool includeState, bool includeNonInitialized ) => ToNode( this ).ToJsonString( );

      /* Fills this object in place; false on empty or bad JSON. */
      public bool FromJSonString( string json, object messages ) => Fill( this, json );

      static IEnumerable<PropertyInfo> Members( Type type ) => type.GetProperties( ).Where( p => p.Name.StartsWith( "gxTpr_" ) );

      static string Name( PropertyInfo property ) => property.Name.Substring( 6 ).ToLowerInvariant( );

      internal static JsonNode ToNode( object value )
      {
         if ( value is GxUserType )
         {
            JsonObject item = new JsonObject( );
            foreach ( PropertyInfo property in Members( value.GetType( ) ) )
            {
               item[Name( property )] = ToNode( property.GetValue( value ) );
            }
            return item;
         }
         if ( value is IList list )
         {
            return new JsonArray( list.Cast<object>( ).Select( ToNode ).ToArray( ) );
         }
         return JsonSerializer.SerializeToNode( value );
      }

      internal static bool Fill( object target, string json )
      {
         try
         {
            FromNode( JsonNode.Parse( json ), target.GetType( ), target );
            return true;
         }
         catch ( Exception )
         {
            return false;
         }
      }

      static object FromNode( JsonNode node, Type type, object target )
      {
         if ( target is GxUserType )
         {
            foreach ( PropertyInfo property in Members( type ) )
            {
               JsonNode value = node[Name( property )];
               if ( value != null )
               {
                  property.SetValue( target, FromNode( value, property.PropertyType, property.GetValue( target ) ) );
               }
            }
            return target;
         }
         if ( target is IList list )
         {
            Type itemType = type.GetGenericArguments( )[0];
            list.Clear( );
            foreach ( JsonNode item in node.AsArray( ) )
            {
               list.Add( FromNode( item, itemType, typeof( GxUserType ).IsAssignableFrom( itemType ) ? Activator.CreateInstance( itemType ) : null ) );
            }
            return list;
         }
         return node.Deserialize( type );
      }
   }

   public class GXBaseCollection<T> : List<T>
   {
      public GXBaseCollection( ) { }

      /// <summary>
      /// The context, type and namespace are ignored in this stub; the runtime's collection keeps
      /// the type and namespace for its XML serialization.
      /// </summary>
      public GXBaseCollection( IGxContext context, string type, string nameSpace ) { }

      /* Index 0 appends; otherwise the item takes that 1-based place. */
      public void Add( T item, int index ) => Insert( index == 0 ? Count : index - 1, item );

      /* 1-based. */
      public T Item( int index ) => this[index - 1];

      public string ToJSonString( bool includeState ) => GxUserType.ToNode( this ).ToJsonString( );

      public bool FromJSonString( string json, object messages ) => GxUserType.Fill( this, json );
   }
}
