public interface IScoreManager {
}
