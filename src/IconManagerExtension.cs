/*
 * Extension methods that let a GameObject set or clear its icon through IconManager; the enum
 * overloads treat None as a request to remove the icon instead of setting one.
 */
using UnityEngine;

public static class IconManagerExtension
{
  public static void SetIcon(this GameObject gObj,IconManager.LabelIcon icon){
    if(icon == IconManager.LabelIcon.None){
      IconManager.RemoveIcon(gObj);
      return;
    }
    IconManager.SetIcon(gObj,icon);
  }
  public static void SetIcon(this GameObject gObj,IconManager.Icon icon){
    if(icon == IconManager.Icon.None){
      IconManager.RemoveIcon(gObj);
      return;
    }
    IconManager.SetIcon(gObj,icon);
  }
  /// <summary>
  /// The texture overload has no None check and passes the texture straight through.
  /// </summary>
  public static void SetIcon(this GameObject gObj,Texture2D texture){
    IconManager.SetIcon(gObj,texture);
  }
  public static void RemoveIcon(this GameObject gObj){
    IconManager.RemoveIcon(gObj);
  }
}
