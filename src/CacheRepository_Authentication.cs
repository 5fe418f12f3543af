/*
 * Holds one named authentication type of a repository, looked up by Name; a blank name selects the
 * first in the list.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class SdtCacheRepository_Authentication : GxUserType
   {
      public SdtCacheRepository_Authentication( ) { }

      public SdtCacheRepository_Authentication( IGxContext context ) { }

      public string gxTpr_Name { get; set; } = "";
      public string gxTpr_Type { get; set; } = "";
   }
}
