using System;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamvalidrepositoryauthenticationtype : GXProcedure
   {
      public gamvalidrepositoryauthenticationtype( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* The repository's authentication type with that name; an empty name takes the first one, the default.
         The endpoint passes false as the second parameter; nothing here depends on it. */
      public void execute( SdtCacheRepository aP0_Repository, bool aP1_Flag, out string aP2_MasterAuthRepositoryGUID, ref string aP3_AuthenticationTypeName, out SdtCacheRepository_Authentication aP4_Authentication, out bool aP5_IsValid )
      {
         // Always the repository's own GUID, whether or not a type is found.
         aP2_MasterAuthRepositoryGUID = aP0_Repository.gxTpr_Guid;
         aP4_Authentication = new SdtCacheRepository_Authentication( context );
         aP5_IsValid = false;
         foreach ( SdtCacheRepository_Authentication AV5Authentication in aP0_Repository.gxTpr_Authentication )
         {
            // A blank name takes the first entry; otherwise the names must match. An empty list
            // leaves IsValid false even for a blank name.
            if ( String.IsNullOrEmpty( StringUtil.RTrim( aP3_AuthenticationTypeName ) ) || ( StringUtil.StrCmp( AV5Authentication.gxTpr_Name, aP3_AuthenticationTypeName ) == 0 ) )
            {
               // Writes back the chosen name, so a blank request learns the default's name.
               aP3_AuthenticationTypeName = AV5Authentication.gxTpr_Name;
               aP4_Authentication = AV5Authentication;
               aP5_IsValid = true;
               return;
            }
         }
      }
   }
}
