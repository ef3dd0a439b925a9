namespace r
{
   using zaldaNia.jalsaTro.Algorithms;
}
