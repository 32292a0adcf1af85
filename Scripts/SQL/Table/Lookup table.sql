CREATE TABLE {table} (
  code VARCHAR(20) NOT NULL PRIMARY KEY,
  description VARCHAR(200)
);
