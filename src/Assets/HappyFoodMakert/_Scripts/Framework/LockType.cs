// 解锁方式
public enum LockType
{
    eVideoLock
}
