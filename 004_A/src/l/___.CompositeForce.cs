/*
 * Feeds each handler result from Mq into c.Sp, reusing one scratch vector; a null or empty list
 * returns c untouched.
 */
namespace l{internal abstract class FAg: FYh{private FYt scratch;protected abstract uO Mq(FYJ p0,FYY p1);public virtual FYW YY(FYJ a,FYY b,FYt c){uO handlers=Mq(a,b);if(handlers!=null&&!handlers.t){for(int index=0;index<handlers.l;index++){FYh handler=(FYh)handlers.C(index);scratch.MC();c.Sp(handler.YY(a,b,scratch));}}
return c;}public FAg(){scratch=new FYd();}}}
