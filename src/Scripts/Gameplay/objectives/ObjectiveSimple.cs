/*
 * A one-step objective whose parameter is just a done flag: "0" after reset and "1" once
 * triggered. A value that fails to parse leaves done unchanged.
 */
using System;

public class ObjectiveSimple : Objective {
    public override void reset(int numDays)
    {
        base.reset(numDays);
        _param = "0";
    }

    protected override void parameterSet()
    {
        try
        {
            _done = Convert.ToInt32(this._param) != 0;
        }
        catch
        {
        }
    }

    protected override void doneTrigger()
    {
        base.doneTrigger();
        _param = "1";
    }
}
