/*
 * Holds an arbitrary type tag and three public delegate fields taking one, two or three object
 * arguments, which callers assign and invoke to pass untyped messages.
 */
using UnityEngine;

public class AutomataBankMessagePassing
{
	public object type;
	public GenericMessageDelegateType1 GenericMessageDelegate1;
	public GenericMessageDelegateType2 GenericMessageDelegate2;
	public GenericMessageDelegateType3 GenericMessageDelegate3;

	public delegate void GenericMessageDelegateType1(object obj);
	public delegate void GenericMessageDelegateType2(object obj1, object obj2);
	public delegate void GenericMessageDelegateType3(object obj1, object obj2, object obj3);

	public AutomataBankMessagePassing(object t = null)
	{
		type = t;
	}
}
