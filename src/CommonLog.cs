// Three files import this namespace; nothing of it is used.
namespace Common.Log { }
