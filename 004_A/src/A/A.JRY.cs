/*
 * Declares internal SSL, whose W maps a DXR and an MSL array to a DXR.
 */
namespace A
{
 internal interface SSL { DXR W(DXR R, MSL[] L); }
}
