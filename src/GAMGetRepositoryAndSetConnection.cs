/*
 * Loads a repository from the "repositories" table through DataStoreUtil by GUID, deserializing
 * the first matching row. It then writes the found repository's GUID back into the by-ref
 * parameter. With no match, error 1 names the GUID that was asked for.
 */
using System;
using System.Text.Json.Nodes;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamgetrepositoryandsetconnection : GXProcedure
   {
      public gamgetrepositoryandsetconnection( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* The repository with that GUID; an empty GUID, when none is required, takes the first one. */
      public void execute( bool aP0_GUIDRequired, ref string aP1_GUID, out SdtCacheRepository aP2_Repository, out GXBaseCollection<SdtErrorSDT> aP3_Errors )
      {
         aP2_Repository = new SdtCacheRepository( context );
         aP3_Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security" );
         foreach ( JsonNode AV5Row in DataStoreUtil.Table( "repositories" ) )
         {
            // A blank GUID with GUIDRequired false matches the first row, so the GUID becomes that
            // row's GUID. An empty table still gives error 1.
            if ( ( String.IsNullOrEmpty( StringUtil.RTrim( aP1_GUID ) ) && ! aP0_GUIDRequired ) || ( StringUtil.StrCmp( (string)AV5Row["guid"], aP1_GUID ) == 0 ) )
            {
               aP2_Repository.FromJSonString( AV5Row.ToJsonString( ), null );
               aP1_GUID = aP2_Repository.gxTpr_Guid;
               return;
            }
         }
         gxdomaingamerrormessages.addError( context, aP3_Errors, 1, aP1_GUID );
      }
   }
}
