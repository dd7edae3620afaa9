/*
 * Adds nothing to cuiWindow except a public static factory that calls its protected constructor.
 */
using UnityEngine;


namespace Castle {
  public class cuiGraphWindow : cuiWindow {

    protected cuiGraphWindow(cuiWindow parent, string name) : base(parent, name) {
    }

    public static cuiGraphWindow makeGraphWindow(cuiWindow parent, string name) {
      return new cuiGraphWindow(parent, name);
    }
  }
}
