/*
 * Declares a component with no members, so attaching it has no effect.
 */
using UnityEngine;

public class TimeDisplay : MonoBehaviour
{
}
