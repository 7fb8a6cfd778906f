/*
 * A persistent singleton with no members of its own; all behaviour comes from its base.
 */
using UnityEngine;

public class XboxOneManager : PersistentSingleton<XboxOneManager> {
   
}
