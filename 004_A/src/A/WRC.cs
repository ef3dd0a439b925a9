namespace A {
    using System;

    internal class WRC {
        public WRC() {
        }
        //FUZ
        public static FUZ K(
            YFK K,
            KJ Z,
            KJ I,
            TRC.SRC U,
            JH O,
            bool F,
            double S) {
            FUZ segments = new EUZ(ORC.CRC.bmv);
            UA sourceBounds = PBK.XK(K, I.QC());
            UA targetBounds = PBK.XK(K, Z.QC());
            UUZ horizontalOffsets = new UUZ();
            UUZ verticalOffsets = new UUZ();
            // The span reaches past Z's bounds on each side by K.KC times I's extent plus S.
            double left = targetBounds.CK - K.KC * sourceBounds.Q - S;
            double right = targetBounds.IK + K.KC * sourceBounds.Q + S;
            double top = targetBounds.ZK - K.KC * sourceBounds.YK - S;
            double bottom = targetBounds.XK + K.KC * sourceBounds.YK + S;
            bool found = false;
            MV sources = I.QC();
            while (sources.M) {
                QR source = sources.SK;
                MV targets = Z.QC();
                while (targets.M) {
                    QR target = targets.SK;
                    double offsetY = K.GZ(target) - K.GZ(source);
                    // A GZ shift is used only when horizontalOffsets.P accepts it and the
                    // resulting coordinate lies within the lane's LC to LC + RK range.
                    if (horizontalOffsets.P(offsetY)) {
                        double y = sourceBounds.FK + offsetY;
                        if (y >= U.LC && y <= U.LC + U.RK) {
                            int cost;
                            // With F the cost is the target's GZ distance from O.O; otherwise it
                            // is JH.S between the target's QZ and O.
                            if (F) {
                                cost = SUZ.K(Math.Abs(K.GZ(target) - O.O));
                            }
                            else {
                                cost = SUZ.K(JH.S(K.QZ(target), O));
                            }
                            found = true;
                            segments.P(new ORC.CRC(new JH(left, y), new JH(right, y), cost));
                        }
                    }
                    double offsetX = K.MZ(target) - K.MZ(source);
                    // MZ shifts use the lane's BC to BC + VK range, always cost JH.S and never set
                    // found.
                    if (verticalOffsets.P(offsetX)) {
                        double x = sourceBounds.UK + offsetX;
                        if (x >= U.BC && x <= U.BC + U.VK) {
                            int cost = SUZ.K(JH.S(K.QZ(target), O));
                            segments.P(new ORC.CRC(new JH(x, top), new JH(x, bottom), cost));
                        }
                    }
                    targets.G();
                }
                sources.G();
            }
            // If no GZ shift landed in the lane and F is set, one segment through the lane's
            // reference coordinate is added, costed by its distance from O.O.
            if (!found && F) {
                double y = U.K().O;
                int cost = SUZ.K(Math.Abs(y - O.O));
                segments.P(new ORC.CRC(new JH(left, y), new JH(right, y), cost));
            }
            return segments;
        }
    }
}
