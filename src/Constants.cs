/*
 * Four integer constants, LT, RT, RB and LB, numbered 0 to 3.
 */
namespace MrGrpcStreamView {

    public class Constants{
        public const int LT = 0;
        public const int RT = 1;
        public const int RB = 2;
        public const int LB = 3;
    }
}
