/* Stand-in for the web runtime's data stores: the data file repository.json beside the
   program, loaded once per process; a procedure that changes a table saves the file whole. */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using GeneXus.Application;
namespace GeneXus.Data.NTier {
   public static class DataStoreUtil
   {
      static readonly string path = Path.Combine( AppContext.BaseDirectory, "repository.json" );
      static JsonObject document;

      public static void LoadDataStores( IGxContext context )
      {
         document ??= JsonNode.Parse( File.ReadAllText( path ) ).AsObject( );
      }

      public static JsonArray Table( string name ) => document[name].AsArray( );

      public static void Save( ) => File.WriteAllText( path, document.ToJsonString( new JsonSerializerOptions { WriteIndented = true } ) );
   }
}
