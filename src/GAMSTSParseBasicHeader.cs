/*
 * Splits an HTTP Basic Authorization header into a client id and a secret.
 */
using System;
using System.Text;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamstsparsebasicheader : GXProcedure
   {
      public gamstsparsebasicheader( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* "Basic " and the Base64 of client_id:client_secret; anything else gives two empty strings. */
      public void execute( string aP0_Authorization, out string aP1_ClientId, out string aP2_ClientSecret )
      {
         aP1_ClientId = "";
         aP2_ClientSecret = "";
         if ( ! StringUtil.StartsWith( aP0_Authorization, "Basic " ) )
         {
            return;
         }
         string AV5Credentials;
         try
         {
            // Six characters skip the "Basic " prefix. The rest is trimmed, Base64-decoded and
            // read as UTF-8; bad Base64 ends with both outputs empty.
            AV5Credentials = Encoding.UTF8.GetString( Convert.FromBase64String( StringUtil.Trim( aP0_Authorization.Substring( 6 ) ) ) );
         }
         catch ( FormatException )
         {
            return;
         }
         int AV6Colon = AV5Credentials.IndexOf( ':' );
         // Only the first colon splits, so the secret may hold colons: "id:se:cret" gives "id" and
         // "se:cret". No colon leaves both outputs empty.
         if ( AV6Colon >= 0 )
         {
            aP1_ClientId = AV5Credentials.Substring( 0, AV6Colon );
            aP2_ClientSecret = AV5Credentials.Substring( AV6Colon + 1 );
         }
      }
   }
}
