/*
 * Declares a main menu panel that adds nothing to ui_base.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ui_mainmenu : ui_base {
}
