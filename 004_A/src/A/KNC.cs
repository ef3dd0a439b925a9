/*
 * Builds a route from the base channel points, drops the first and last point, copies the rest as
 * new points and then thins them by bend angle; paths with fewer than three segments or points
 * yield PAC.cdw.
 */
using System;
using CO = A.HG;

namespace A
{
    internal class KNC : PNC
    {
        public KNC()
        {
        }

        public override DBE R(DBE path, TNC[] channels)
        {
            if (!((path.Count < 3)))
            {
                var model = base.S(path, channels);
                if (!((model.Count < 3)))
                {
                    var model2 = new MBE();
                    var model3 = model.HE();
                    model3.Z();
                    for (var i = 0; i < model.Count - 2; i = i + 1)
                    {
                        var sO = (SO.BO)(model3.Z());
                        model2.M((object)SO.BO.P(sO.aj, sO.ak));
                    }                    
                    this.S(model2);
                    return model2;
                }
                return PAC.cdw;
            }
            return PAC.cdw;
        }
    }
}
