/*
 * Holds a repository record, loaded from a "repositories" row. Its Guid ties applications, users
 * and sessions to it, Oauthprotocols lists the enabled protocol codes, and Oauthtokenexpire is
 * copied into each new session.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtCacheRepository : GxUserType
   {
      public SdtCacheRepository( ) { }

      public SdtCacheRepository( IGxContext context ) { }

      public string gxTpr_Guid { get; set; } = "";
      public string gxTpr_Name { get; set; } = "";
      public short gxTpr_Enabletracing { get; set; }
      public GXBaseCollection<short> gxTpr_Oauthprotocols { get; set; } = new GXBaseCollection<short>( );
      public int gxTpr_Oauthtokenexpire { get; set; }
      public GXBaseCollection<SdtCacheRepository_Authentication> gxTpr_Authentication { get; set; } = new GXBaseCollection<SdtCacheRepository_Authentication>( );
   }
}
