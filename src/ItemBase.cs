/*
 * Serializable base with id, order and unlock state, shared by Item and SkillBase.
 */
using System;

[Serializable]
public class ItemBase
{
    public string id = "";
    public int index;
    public float level;
    public int unlock;
}
