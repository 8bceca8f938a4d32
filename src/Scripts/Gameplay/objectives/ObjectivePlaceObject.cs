/*
 * An objective tied to one object, drawn at random from those marked forBaby. The place and object
 * labels are looked up by that object's index. The chosen object links back to this objective, and
 * the parameter holds the object index and a done flag, such as "index 0".
 */
using UnityEngine;
using System;
using System.Linq;

public class ObjectivePlaceObject : ObjectiveSimple {
    protected System.Random r = new System.Random();
    public string basePlace = "objective_place_";
    public string baseObject = "objective_obj_";
    public ObjectViewerInfo[] objects;
    protected ObjectViewerInfo obj;
    protected InternationalizationBase internationalization;

    public override string ToString(int i)
    {
        if (internationalization == null)
        {
            internationalization = SwapScene.GetScene().internationalization;
        }

        if (obj == null)
        {
            return string.Empty;
        }

        switch (i)
        {
            case 0:
                return internationalization.getValue(basePlace + obj.placeIndex, null, null);
            default:
                return internationalization.getValue(baseObject + obj.index, null, null);
        }
    }

    /// <summary>
    /// Counts the forBaby objects, so the manager lists this objective once per eligible object in
    /// its weighted draw.
    /// </summary>
    public override int weight
    {
        get
        {
            return objects.Where(x => x.forBaby).ToList().Count;
        }
    }

    public override void reset(int numDays)
    {
        base.reset(numDays);
        // Unlinks the previous object before linking a new random pick.
        if (obj != null)
        {
            obj.objective = null;
        }
        var forBaby = objects.Where(x => x.forBaby).ToArray();
        obj = forBaby[r.Next(forBaby.Length)];
        obj.objective = this;
        _param = obj.index + " 0";
    }

    /// <summary>
    /// Parses "index flag" back into the chosen object and the done state; any exception is
    /// swallowed.
    /// </summary>
    protected override void parameterSet()
    {
        try
        {
            string[] arr = this._param.Split();
            if (obj != null)
            {
                obj.objective = null;
            }
            ObjectViewerInfo o = null;
            foreach (ObjectViewerInfo objectInfo in objects)
            {
                if (objectInfo.index == arr[0])
                {
                    o = objectInfo;
                    break;
                }
            }
            if (o != null)
            {
                _done = Convert.ToInt32(arr[1]) != 0;
                this.obj = o;
                this.obj.objective = this;
            }
            else
            {
                _done = false;
                this.obj = null;
                this.obj.objective = this;
            }
        }
        catch
        {
        }
    }

    protected override void doneTrigger()
    {
        // The base trigger sets the parameter to "1", which would drop the object index, so the
        // old index is kept and only the flag becomes 1.
        string oldParam = _param;
        base.doneTrigger();
        _param = oldParam.Split()[0] + " 1";
    }
}
