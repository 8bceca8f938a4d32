/*
 * A crawling objective that keeps ObjectiveCrawling's behaviour as is.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveCar : ObjectiveCrawling
{

}
