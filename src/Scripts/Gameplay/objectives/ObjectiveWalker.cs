/*
 * A crawling objective under its own type, adding no behavior.
 */
using UnityEngine;

public class ObjectiveWalker : ObjectiveCrawling {
}
