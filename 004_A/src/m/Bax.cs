using System;
namespace M
{
    /// <summary>Class representing a mutable three-dimensional vector.</summary>
    internal sealed class Bax : BaI
    {
        /// <summary>Holds the value of x.</summary>
        private double x;
        
        /// <summary>Holds the value of y.</summary>
        private double y;
        
        /// <summary>Holds the value of z.</summary>
        private double z;
        
        /// <summary>Default constructor.</summary>
        public Bax()
        {
        }
        
        /// <summary>Initializes a new instance of the <see cref="Bax" /> class.</summary>
        /// <param name="x">
        /// x
        /// </param>
        ///
        /// <param name="y">
        /// y
        /// </param>
        ///
        /// <param name="z">
        /// z
        /// </param>
        public Bax(double x, double y, double z)
        {
            // Uses the setters, so construction and Mn set the coordinates the same way.
            this.ey(x);
            e0(y);
            e2(z);
        }
        
        public void oq()
        {
            x = 0;
            y = 0;
            z = 0;
        }
        
        public double oB()
        {
            return pI.B(x * x + y * y + z * z, '˪', 664);
        }
        
        public BaI oF(Bad other, BaI result)
        {
            result.ey(x - other.ex());
            result.e0(y - other.ez());
            result.e2(z - other.e1());
            return result;
        }
        
        public double Xv(Bad other)
        {
            return pI.B((x - other.ex()) * (x - other.ex()) + (y - other.ez()) * (y - other.ez()) + (z - other.e1()) * (z - other.e1()), 'ʊ', 760);
        }
        
        public double Xz(Bad other)
        {
            // Returns the squared distance without the helper call, which is enough for comparing
            // distances.
            return (x - other.ex()) * (x - other.ex()) + (y - other.ez()) * (y - other.ez()) + (z - other.e1()) * (z - other.e1());
        }
        
        /// <summary>Adds the given vector to this vector.</summary>
        /// <param name="other">
        /// The vector to add.
        /// </param>
        public void Es(Bad other)
        {
            // A null vector is ignored and leaves this vector unchanged.
            if (other == null)
            {
                return;
            }
            else
            {
                x += other.ex();
                y += other.ez();
                z += other.e1();
            }
        }

        /// <summary>Adds the given values to the coordinates.</summary>
        public void Mw(double dx, double dy, double dz)
        {
            x += dx;
            y += dy;
            z += dz;
        }
        
        /// <param name="other">
        /// The vector to add
        /// </param>
        /// <param name="factor">
        /// The factor to scale the vector with
        /// </param>
        public void oo(Bad other, double factor)
        {
            // Unlike Es, this method has no null check on other.
            x += other.ex() * factor;
            y += other.ez() * factor;
            z += other.e1() * factor;
        }
        
        /// <summary>Calculates the scalar product of this vector with the passed vector (generated point) in 3d.</summary>
        /// <returns>
        /// The value of the skalar product of both vectors.
        /// </returns>
        /// <param name="other">
        /// The vector.
        /// </param>
        public double Xr(Bad other)
        {
            return x * other.ex() + y * other.ez() + z * other.e1();
        }

        /// <summary>Scales <see langword="this" /> vector with the given factor.</summary>
        /// <param name="factor">
        /// The factor.
        /// </param>
        public void EM(double factor)
        {
            x *= factor;
            y *= factor;
            z *= factor;
        }

        /// <summary>Checks if <see langword="this" /> vector is zero.</summary>
        public bool eu()
        {
            return (x == 0) && (y == 0) && (z == 0);
        }
        
        /// <summary>Normalizes <see langword="this" /> vector.</summary>
        public void oP()
        {
            // Sets the length to 1. A zero vector stays zero.
            Eg(1);
        }
        
        /// <summary>Normalizes <see langword="this" /> vector to the magnitude of the parameter.</summary>
        /// <param name="magnitude">
        /// The desired magnitude of the vector.
        /// </param>
        public void Eg(double magnitude)
        {
            double length = oB();
            // A zero vector has no direction, so it stays zero instead of dividing by zero.
            if (length == 0)
            {
                return;
            }
            double scale = magnitude / length;
            x *= scale;
            y *= scale;
            z *= scale;
        }

        /// <summary>Returns the x-coordinate of the vector.</summary>
        /// <returns>The x-coordinate.</returns>
        public double ex()
        {
            return x;
        }

        /// <summary>Sets the x-coordinate of the vector.</summary>
        /// <param name="value">
        /// x-coordinate of the vector.
        /// </param>
        public void ey(double value)
        {
            x = value;
        }

        /// <summary>Returns the y-coordinate of the vector.</summary>
        /// <returns>The y-coordinate.</returns>
        public double ez()
        {
            return y;
        }

        /// <summary>Sets the y-coordinate of the vector.</summary>
        /// <param name="value">
        /// y-coordinate of the vector.
        /// </param>
        public void e0(double value)
        {
            y = value;
        }

        /// <summary>Returns the z-coordinate of the vector.</summary>
        /// <returns>The z-coordinate.</returns>
        public double e1()
        {
            return z;
        }

        /// <summary>Sets the z-coordinate of the vector.</summary>
        /// <param name="value">
        /// z-coordinate of the vector.
        /// </param>
        public void e2(double value)
        {
            z = value;
        }
        
        /// <summary>Sets point x, y and z coordinates.</summary>
        /// <param name="x">
        /// x
        /// </param>
        ///
        /// <param name="y">
        /// y
        /// </param>
        ///
        /// <param name="z">
        /// z
        /// </param>
        public void Mn(double x, double y, double z)
        {
            this.ey(x);
            e0(y);
            e2(z);
        }

        public override String ToString()
        {
            object[] parts = new object[7];
            parts[0] = "Point3F{x=";
            parts[1] = x;
            parts[2] = ", y=";
            parts[3] = y;
            parts[4] = ", z=";
            parts[5] = z;
            parts[6] = '}';
            return pI.W(parts, 'ͳ', 769);
        }
    }
}
