/*
 * Builds a name-to-sprite dictionary from every sprite under a Resources path or from the
 * serialized sprites array, and looks sprites up by name. Each load clears the dictionary first,
 * so only the latest source can be found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteManager : MonoBehaviour
{
    [Tooltip("0-Normal  1-Left  2-Right  3-Fall  4-Fake")]
    [SerializeField]
    private Sprite[] sprites;

    private Sprite[] allSpritesFromResource;

    private Dictionary<string, Sprite> spriteDic;

    private void Awake()
    {
        spriteDic = new Dictionary<string, Sprite>();
    }

    /// <summary>
    /// 加载Resource文件夹中的图片
    /// 这个文件夹中不能存在可以重名文件
    /// 不推荐这种方式，从Resource文件夹中加载图片
    /// </summary>
    /// <param name="path"></param>
    public void LoadFromResource(string path)
    {
        allSpritesFromResource = Resources.LoadAll<Sprite>(path);
        spriteDic.Clear();
        foreach (Sprite sprite in allSpritesFromResource)
        {
 
            // Dictionary.Add throws ArgumentException if two sprites share a name.
            spriteDic.Add(sprite.name, sprite);
        }
    }

    /// <summary>
    /// 推荐，配合SpriteManager_Editor脚本食用。可以一次性加载好所有的图片
    /// </summary>
    public void Load()
    {
        spriteDic.Clear();
        foreach (Sprite sprite in sprites)
        {

            spriteDic.Add(sprite.name, sprite);
        }
    }

    public Sprite GetSprite(string name)
    {
        if (spriteDic.ContainsKey(name))
        {
            return spriteDic[name];
        }
        else
        {
            // A missing name is logged and yields null, so callers must handle null.
            Debug.LogError("Sprite '" + name + " not found!");
            return null;
        }
        
    }
}
