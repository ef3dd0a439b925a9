namespace A
{
 public interface PER
 {
  VAR W(MHR R, FXR L, object S);
  VAR M(MHR R, object L);
  VAR I(MHR R, object L);
  OXR V(MHR R, VAR L, VAR S, object U, bool W);
  OXR J(MHR R, VAR L, VAR S, object U);
  OXR T(MHR R, VAR L, VAR S, object U, object W);
 }
}
