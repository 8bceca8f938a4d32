/*
 * A component that acts as a generic list. It implements IList<T> explicitly, so those members can
 * be reached only through an interface-typed reference. Every member forwards through the virtual
 * list property to realList. A subclass can therefore override that one property to fill, sort or
 * replace the storage, and the change affects counting, indexing, enumeration and editing alike.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ReorderableList<T> : MonoBehaviour, IList<T>{
    public List<T> realList = new List<T>();
    
    /// <summary>
    /// Reads the count through list, so an overriding getter's side effects also run here.
    /// </summary>
    public override String ToString(){
        return "ReorderableList (" + typeof(T).ToString() + ", " + list.Count + ")";
    }
    
    /// <summary>
    /// Single point of access for every interface member. The base version just gets or sets
    /// realList.
    /// </summary>
    public virtual List<T> list{
        set{  realList = value; }
        get{  return realList; }
    }
    
    int ICollection<T>.Count{
        get { return list.Count; }
    }
    
    bool ICollection<T>.IsReadOnly{
        get { return false; }
    }
    
    T IList<T>.this[int index]{
        get { return list[index]; }
        set { list[index] = value; }
    }
    
    void ICollection<T>.Add(T item){
        list.Add(item);
    }
    
    void ICollection<T>.Clear(){
        list.Clear();
    }
    
    bool ICollection<T>.Contains(T item){
        return list.Contains(item);
    }
    
    void ICollection<T>.CopyTo(T[] array, int arrayIndex){
        list.CopyTo(array, arrayIndex);
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator(){
        return list.GetEnumerator();
    }
    
    IEnumerator<T> IEnumerable<T>.GetEnumerator(){
        return list.GetEnumerator();
    }
    
    int IList<T>.IndexOf(T item){
        return list.IndexOf(item);
    }
    
    void IList<T>.Insert(int index, T item){
        list.Insert(index, item);
    }
    
    bool ICollection<T>.Remove(T item){
        return list.Remove(item);
    }
    
    void IList<T>.RemoveAt(int index){
        list.RemoveAt(index);
    }
}
