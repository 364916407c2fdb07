using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DraveZo
{
   /// <summary>
   /// Utility class for various XAML-related helper functions
   /// </summary>
   public class XAMLHelpers
   {
      /// <summary>
      /// Cached after the first successful lookup; stays null if the "SkinType" property was
      /// missing, so later calls retry.
      /// </summary>
      private static string CurrentSkinPrefix;

      /// <summary>
      /// Walks up the visual tree recursively and returns the nearest ancestor of type T, or null
      /// when the root is reached without a match.
      /// </summary>
      public static T FindParent<T>(DependencyObject child) where T : DependencyObject
      {
         //get parent item
         if (child == null)
            return null;
         // VisualTreeHelper only follows visual parents, so elements reachable only through the
         // logical tree are not found.
         DependencyObject parentObject = VisualTreeHelper.GetParent(child);
         //check if the parent matches the type we're looking for
         if (parentObject is T)
            return parentObject as T;
         else
            return FindParent<T>(parentObject);
      }
      
      /// <summary>
      /// Gets the current skin type from the App properties
      /// </summary>
      /// <returns>The current SkinType enum</returns>
      public static SkinType GetCurrentSkinType()
      {
         // A missing "SkinType" key or a value of another type throws here and falls back to
         // Standard.
         try
         {
            return (SkinType)(Application.Current.Properties)["SkinType"];
         }
         catch (Exception)
         {
            return SkinType.Standard; // Default for non-TORNEREN products
         }
      }

      /// <summary>
      /// Gets the current skin type prefix for resource fetching
      /// </summary>
      /// <returns>The skin type prefix string</returns>
      public static string GetSkinPrefix()
      {
         // Only the first successful read is cached, so changing the "SkinType" application
         // property later has no effect on this prefix.
         if (CurrentSkinPrefix == null)
         {
            try
            {
               CurrentSkinPrefix = GetSkinPrefix((SkinType)(Application.Current.Properties)["SkinType"]);
            }
            catch (Exception)
            {
            }
         }

         // Callers always get a string; an unknown or missing skin yields "" so the unskinned
         // resource name is built.
         return CurrentSkinPrefix == null ? "" : CurrentSkinPrefix;
      }
      
      /// <summary>
      /// Gets the appropriate skin prefix for the resource w/ the given skin type
      /// </summary>
      /// <param name="skinType"></param> The SkinType to get the prefix of.
      /// <returns>The skin type prefix string</returns>
      public static string GetSkinPrefix(SkinType skinType)
      {         
         // Only Corporate has a prefix; every other skin type shares the unprefixed resources.
         switch (skinType)
         {
         case SkinType.Corporate:
            return ("Corp");
         default:
            return "";
         }
      }

      /// <summary>
      /// Gets a resource dictionary for the given resource prefix, optionally accounting for the current skin prefix
      /// </summary>
      /// <param name="assembly"></param> The calling assembly name.
      /// <param name="resourcePrefix"></param> The name of the resource including any necessary subfolder path.
      /// <param name="skinnable"></param> Whether to apply the currently-set skin prefix.
      /// <returns></returns>
      public static ResourceDictionary GetDictionary(string assembly, string resourcePrefix, bool skinnable = true)
      {
         ResourceDictionary dictionary = null;
         try
         {
            // Builds a pack-style relative URI, e.g. assembly "Ink", prefix "Toolbar/" and skin
            // "Corp" give "/Ink;component/Resources/Toolbar/CorpStyles.xaml".
            var uri = new Uri(
                             string.Format("/{0};component/Resources/{1}{2}Styles.xaml",
                                           new object[3]{assembly, resourcePrefix, skinnable ? GetSkinPrefix() : ""}), UriKind.Relative);
            // A missing resource or one that is not a ResourceDictionary leaves the result null;
            // exceptions are swallowed, so callers must check for null.
            dictionary = Application.LoadComponent(uri) as ResourceDictionary;
         }
         catch (Exception)
         {
         }
         return dictionary;
      }

      /// <summary>
      /// Gets a resource dictionary for the given resource prefix, optionally accounting for a provided skin prefix
      /// </summary>
      /// <param name="skinType"></param> The skin type to use in building the prefix.
      /// <param name="assembly"></param> The calling assembly name.
      /// <param name="resourcePrefix"></param> The name of the resource including any necessary subfolder path.
      /// <param name="skinnable"></param> Whether to apply the currently-set skin prefix.
      /// <returns></returns>
      public static ResourceDictionary GetDictionary(SkinType skinType, string assembly, string resourcePrefix, bool skinnable = true)
      {
         ResourceDictionary dictionary = null;
         try
         {
            // Same path scheme as the overload above, but the prefix comes from the given skin
            // type instead of the cached application-wide one.
            var uri = new Uri(
                             string.Format("/{0};component/Resources/{1}{2}Styles.xaml",
                                           new object[3] { assembly, resourcePrefix, skinnable ? GetSkinPrefix(skinType) : "" }), UriKind.Relative);
            dictionary = Application.LoadComponent(uri) as ResourceDictionary;
         }
         catch (Exception)
         {
         }
         return dictionary;
      }
      
   }
}
