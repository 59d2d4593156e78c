/*
 * Deathmatch rules with no setup or per-update behaviour of their own.
 */
using LevelObjects;
using UnityEngine;

namespace Rules
{
    public class Deathmatch : GameRules
    {
        protected override void Init()
        {
        }

        protected override void OnUpdate()
        {
        }

    }
}
