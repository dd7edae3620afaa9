/*
 * Declares an empty class, cmWebpost, with no members at all.
 */
using UnityEngine;

public class cmWebpost
{
}
