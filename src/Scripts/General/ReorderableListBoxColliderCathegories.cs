/*
 * Keeps a BoxCollider list that fills and sorts itself lazily. On the first read, it gathers the
 * colliders under each transform in objects, including inactive ones. It sorts whenever a read
 * follows construction or a set. The sort needs an ObjectViewerInfo on every collider.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReorderableListBoxColliderCathegories : ReorderableListBoxCollider {
    public Transform[] objects;
    public SwipeAction.Cathegory[] orderOfCathegories;
    protected bool filled;
    protected bool doFilter = true;
    
    public override List<BoxCollider> list{
        set{
            doFilter = true;
            realList = value;
        }
        get{
            // Filling happens once; after a setter call filled stays true, so the assigned list is
            // sorted but not refilled.
            if ( !filled && objects != null ){
                addObjects();
            }
            if ( doFilter ){
                filter();
            }
            return realList;
        }
    }
    
    protected void addObjects(){
        foreach( var obj in objects ){
            realList.AddRange( obj.GetComponentsInChildren<BoxCollider>( true ) );
        }
        filled = true;
    }

    /// <summary>
    /// Orders colliders in descending order, because each comparison has b2 first. With
    /// orderOfCathegories [A, B], B (index 1) sorts before A (index 0). A category not in the array
    /// gets index -1 and sorts last. Ties fall back to the higher ordering value, then to the name
    /// in reverse.
    /// </summary>
    protected int comparer(BoxCollider b1, BoxCollider b2){
        var info1 = b1.GetComponent<ObjectViewerInfo>();
        var info2 = b2.GetComponent<ObjectViewerInfo>();
                
        var order1 = System.Array.IndexOf( orderOfCathegories, info1.swipeCathegory);
        var order2 = System.Array.IndexOf( orderOfCathegories, info2.swipeCathegory);
        
        var result = order2.CompareTo( order1 );
        if ( result == 0 ){
            result = info2.ordering.CompareTo( info1.ordering );
        }
        if ( result == 0 ){
            return String.Compare( b2.name, b1.name );
        }
        return result;
    }
    
    protected void filter(){
        realList.Sort( (b1, b2) => comparer( b1, b2 ) );
        doFilter = false;
    }
}
